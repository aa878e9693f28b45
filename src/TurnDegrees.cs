/*
 * Rotates the target by the total degrees over speed seconds, then disables itself.
 */
using UnityEngine;

public class TurnDegrees : MonoBehaviour {

	public Vector3 degrees;
	public float speed;
	public Transform target;
	private Vector3 rotationSpeed;
	private Vector3 rotated;

	// Use this for initialization
	void Start () {
		// For example, degrees (0, 90, 0) with speed 2 turns 45 degrees per second.
		rotationSpeed = degrees/speed;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		Vector3 rotation = rotationSpeed*Time.deltaTime;
		rotated += rotation;
		if (degrees.sqrMagnitude < rotated.sqrMagnitude) {
			// The last step is shortened so that the total rotation equals degrees exactly.
			rotation = degrees - rotated + rotation;
			enabled = false;
		}
		target.Rotate(rotation);
	}
}
