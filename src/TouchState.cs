/*
 * Holds the player in a touch pose: rotation and horizontal position are frozen and gravity stays
 * on, until forward input exceeds forwardExit, which hands control back to PlayerController.
 */
using UnityEngine;

public class TouchState : MonoBehaviour, IPlayerState {


	Animator anim;
	Rigidbody rig;
	RigidbodyConstraints constrains;
	PlayerController controller;

	public float forwardExit = 0.1f;

	void Awake () {
		anim = GetComponent<Animator>();
		rig = GetComponent<Rigidbody>();
		controller = GetComponent<PlayerController>();
	}

	void OnEnable () {
		anim.speed = 1;
		anim.SetBool(PlayerDot.HashPara.customState, true);
		anim.SetBool(PlayerDot.HashPara.touch, true);
		anim.SetFloat(PlayerDot.HashPara.forward, 0);

		rig.isKinematic = false;
		rig.useGravity = true;
		if (rig.velocity.y > 0) {
			// Upward motion is replaced with a small downward speed, so entering the state does
			// not carry the player upward.
			rig.velocity = Vector3.down;
		}
		// The previous constraints are saved here and restored in OnDisable.
		constrains = rig.constraints;
		rig.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
	}

	void OnDisable () {
		anim.SetBool(PlayerDot.HashPara.customState, false);
		anim.SetBool(PlayerDot.HashPara.touch, false);
		// Leaves forward just above the exit threshold.
		anim.SetFloat(PlayerDot.HashPara.forward, forwardExit+0.01f);
		rig.constraints = constrains;
	}

	public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos){
		// The absolute value means that both forward and backward input can end the state.
		float forward = Mathf.Abs(transform.InverseTransformDirection(move).z);

		if (forward > forwardExit) {
			anim.SetFloat(PlayerDot.HashPara.forward, forward);
			controller.OnTouchExit();
		}
	}
}
