/*
 * Pushes the Rigidbody sideways relative to the camera, driven by the JoyAxis3 input.
 */
using UnityEngine;

public class Move : MonoBehaviour {

	Rigidbody rig;

	public float speed = 10000.0f;

	void Awake () {
		rig = GetComponent<Rigidbody>();
	}

	void FixedUpdate () {
		rig.AddForce(-Camera.main.transform.right * Input.GetAxis("JoyAxis3") * speed * Time.deltaTime);
	}
	
}
