/*
 * After each frame's movement, keeps the object at its starting offset from the main camera's
 * parent (when follow is set) and turns it to face that transform (when rotate is set).
 */
using UnityEngine;

public class StationaryObject : MonoBehaviour 
{
	Vector3 	distance;
	Transform	cam;

	public bool rotate, follow;

	void Awake()
	{
		cam = Camera.main.transform.parent;
		distance = cam.position - transform.position;
	}

	void LateUpdate()
	{
		if (follow)
			transform.position = cam.position - distance;

		if (rotate)
			transform.LookAt(cam, Vector3.up);
	}
}
