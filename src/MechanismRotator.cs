using UnityEngine;

public class MechanismRotator : MechanismBase {
	public Transform endRotation;
	public float rotarionSpeed = 5f;
	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// This runs in FixedUpdate and uses deltaTime, which gives the fixed step there.
		transform.rotation = Quaternion.RotateTowards(transform.rotation,
			endRotation.rotation, Time.deltaTime * rotarionSpeed);
	}
}
