/*
 * Pulls bringTarget toward this object's position, and optionally its rotation, in capped steps
 * each physics tick. Activation switches the component on or off.
 */
using UnityEngine;

public class BringTowards : MonoBehaviour, IActivable {

	public Transform bringTarget;
	public float speed;
	public bool rotate;
	public float rotationSpeed;
	public bool lateUpdate;

	void FixedUpdate(){
		bringTarget.position = Vector3.MoveTowards(bringTarget.position, transform.position, speed * Time.deltaTime);
		if(rotate)
			bringTarget.rotation = Quaternion.RotateTowards(bringTarget.rotation, transform.rotation, Time.deltaTime * rotationSpeed);
	}

	void LateUpdate(){
		if(!lateUpdate)
			return;
		// With lateUpdate set, the same step also runs every rendered frame, so the target moves
		// in both loops.
		FixedUpdate();
	}

	public void OnActivatorEnter()
	{
		enabled = !enabled;
	}

	public void OnActivatorRestart(){}
}
