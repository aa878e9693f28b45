using UnityEngine;
using System.Collections.Generic;

public class PushPull : MonoBehaviour, IPlayerState {
	// Manipulate the environment like doors and push blocks
	private Animator animator;
	private Rigidbody rig;
	private Collider col;
	private Transform cam;
	private bool rotated;
	private float currentForward;
	private float pushDir;
	private PullPushArea ppArea;
	public PhysicMaterial friction;
	public float rootSpeed = 2; // Compensación causada por la animación que empeña al personaje.
	public float speed = 1; // Control del proceso de empujar o tirar de los objetos
	private List<PullPushArea> nextArea = new List<PullPushArea>();
	#region Mono

	void Awake () {
		cam = Camera.main.transform;
		animator = GetComponent<Animator>();
		rig = GetComponent<Rigidbody>();
		col = GetComponent<Collider>();
	}

	void OnEnable () {
		animator.SetFloat(PlayerDot.HashPara.forward, 0);
		animator.speed = 1;
		animator.SetBool(PlayerDot.HashPara.pushpull, true);
		animator.SetBool(PlayerDot.HashPara.customState, true);
		rig.isKinematic = false;
		rig.useGravity = true;
		rig.velocity = Vector3.zero;
		col.material = friction;
	}

	void OnDisable () {
		animator.speed = 1;
		animator.SetBool(PlayerDot.HashPara.pushpull, false);
		animator.SetBool(PlayerDot.HashPara.customState, false);
		rotated = false;

		// Releases the mechanism so it no longer counts as grabbed once the state ends.
		if (ppArea && ppArea.mechanism) {
			ppArea.mechanism.isGrabbed = false;
		}
		PlayerDot.instance.pushPull = false;
	}

    public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos) {
        if (!enabled)
        {
            return;
        }
        if (ppArea) {
            float forward;
            forward = this.transform.InverseTransformDirection(move).z;
            // Pushing is blocked when the area forbids it (forward > 0 without canPush) and
            // pulling when it forbids grabbing (forward < 0 without canGrab); the input then
            // becomes 0 and nothing moves.
            forward = (ppArea.canPush == false && forward > 0 || ppArea.canGrab == false && forward < 0) ? 0 : forward;
            if (!rotated) {
                Rotate();
            }
            // The step runs along the platform's right axis, so player and block move by the same
            // vector. With pushDir 1, rootSpeed 2, forward 0.5 and dt 0.02 the step is 0.02 units.
            Vector3 addMove = PlayerDot.instance.platform.transform.right * (pushDir * rootSpeed * forward * Time.deltaTime);
            // Mecanismo.cs no va a ningún GameObject a este script.
            if (ppArea.mechanism && ppArea.mechanism.isGrabbed == false) {
                ppArea.mechanism.isGrabbed = true;
            }
            // Si es la puerta no tiene el componente Mechanism.
            if (!ppArea.mechanism || (ppArea.mechanism && !ppArea.mechanism.isAtLimit)) { // Si no está en el pinchomómetro o no hay mecanismo
                this.transform.Translate(addMove, Space.World);
                ppArea.Translate(addMove, Space.World);

                // Las animaciones tienen que coincidir con los movimientos
                animator.SetFloat(PlayerDot.HashPara.forward, forward);
                // Small inputs below 0.1 keep the normal animator speed, so the animation never
                // runs at near zero speed.
                animator.speed = Mathf.Abs(forward) < 0.1f ? 1 : Mathf.Abs(forward);
            } else { // Si está en el pincho la animación no se reproduce
                animator.SetFloat(PlayerDot.HashPara.forward, 0);
                animator.speed = 1;
            }
        }
    }
    #endregion
    void Rotate () {
		rotated = true;
		// pushDir is +1 or -1, depending on whether the area is to the right or left of the player
		// in camera space. It is worked out once per grab, and OnDisable clears rotated so the
		// next grab works it out again.
		pushDir = Mathf.Sign(cam.InverseTransformPoint(ppArea.position).x - cam.InverseTransformPoint(this.transform.position).x);
		this.transform.rotation = Quaternion.LookRotation(cam.right * pushDir);
	}

	void OnTriggerEnter (Collider c) {
		if (c.CompareTag("PushPull")) {
			PullPushArea newppArea = c.GetComponent<PullPushArea>();
			// Only one area is active at a time. Overlapping areas wait in nextArea, with no
			// duplicates, in the order they were entered.
			if (!ppArea) {
				ppArea = newppArea;
			} else if (newppArea != ppArea && !nextArea.Contains(newppArea)) {
				nextArea.Add(newppArea);
			}
		}
	}

	void OnTriggerExit (Collider c) {
		if (c.CompareTag("PushPull")) {
			PullPushArea exitedArea = c.GetComponent<PullPushArea>();
			// When the active area is left, the oldest waiting area takes over. If none are
			// waiting, the state ends.
			if (exitedArea.Equals(ppArea)) {
				if (nextArea.Count > 0) {
					// The left area's mechanism is let go, and the push direction is worked out
					// again for the new one.
					if (ppArea.mechanism) {
						ppArea.mechanism.isGrabbed = false;
					}
					rotated = false;
					ppArea = nextArea[0];
					nextArea.RemoveAt(0);
				} else {
					// OnDisable still sees the area, so it lets go of its mechanism.
					enabled = false;
					ppArea = null;
				}
			} else {
				nextArea.Remove(exitedArea);
			}
		}
	}
}
