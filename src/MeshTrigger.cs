/*
 * Snaps the object onto the platform seen below it on screen when a collider tagged Mesh enters
 * its trigger. Screen position is kept, depth comes from the platform's camera-space z, and scale
 * is refreshed before the move.
 */
using UnityEngine;

[RequireComponent(typeof(ScaleInterpolator))]
public class MeshTrigger : MonoBehaviour {

	ScaleInterpolator interpolator;

	void Awake () {
	    interpolator = GetComponent<ScaleInterpolator>();
	}

	void OnTriggerEnter(Collider c)
	{
		if(c.CompareTag("Mesh")){
	    	InsideMesh();
		}
	}

	public void InsideMesh()
	{
	    Vector3 origScreenPos = Camera.main.WorldToScreenPoint(transform.position);
	    Vector3 down = origScreenPos;
	    down.y -= 1000;

	    Vector2 planeUv;
	    Platform platform = Platform.GetPlatformPlane(origScreenPos, down, out planeUv);
	    if (platform == null) return;

		Transform cam = Camera.main.transform;
	    Vector3 screenPosition = origScreenPos;
	    screenPosition.z = cam.InverseTransformPoint(platform.transform.position).z;

		Vector3 pos = Camera.main.ScreenToWorldPoint(screenPosition);

		// Called before moving, so it gets both the old and the new position.
		interpolator.RefreshScale(transform.position, pos);

		transform.position = pos;

		Debug.DrawLine(pos, Vector3.up * 10 + pos, Color.red, 10);
	}
}
