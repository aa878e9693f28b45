/*
 * Drives the player while it slides down an area tagged "Slide". Entering the trigger stores the
 * area and turns the player along its horizontal right axis. Each Move call either applies extra
 * gravity while airborne, or, when a raycast finds ground, drives velocity along the area and
 * keeps the player on the area's local z = 0 plane. Ground time and platform are read and written
 * through the shared PlayerDot, so a jump is allowed within a grace period after the last ground
 * hit.
 */
using UnityEngine;

public class Slide : MonoBehaviour, IPlayerState {
	private Collider _slideCol;
	public PhysicMaterial zeroFriction;
	private Animator animator;
	private CapsuleCollider col;
	private Rigidbody rig;
	SoundCharacter sound;
	PlayerDot player;
	public LayerMask mask;
	public float gravity = -9.81f;
	float forward;
	public float forwardSpeed = 1;

	private Transform slideArea {
		get {
			return _slideCol != null ? _slideCol.transform : null;
		}
	}

	private float lastGroundTime{
		get {
			return player.LastGroundTime;
		}
		set {
			player.LastGroundTime = value;
		}
	}

	private float jumpGraceTime{
		get {
			return player.advancedSettings.jumpGraceTime;
		}
	}

	private float jumpPower{
		get {
			return player.jumpPower;
		}
	}

	private float gravityMultiplier{
		get {
			return player.gravityMultiplier;
		}
	}

	private bool onGround{
		get {
			return player.onGround;
		}
		set {
			player.onGround = value;
		}
	}

	private Platform platform {
		get {
			return player.platform;
		}
		set {
			player.platform = value;
		}
	}

	Vector3 velocity;

	#region MonoBehaviour

	void Awake () {
		animator = GetComponent<Animator>();
		col = GetComponent<CapsuleCollider>();
		rig = GetComponent<Rigidbody>();
		sound = GetComponent<SoundCharacter>();
		player = GetComponent<PlayerDot>();
	}

	void OnEnable(){
		// Carries over the animator's current forward value, clamped so that sliding never starts
		// from a negative value.
		forward = Mathf.Max(animator.GetFloat(PlayerDot.HashPara.forward), 0);		
		animator.speed = 1;
		animator.SetBool(PlayerDot.HashPara.customState, true);
		animator.SetBool(PlayerDot.HashPara.slide, true);
		animator.SetBool(PlayerDot.HashPara.onGround, true);
		animator.SetFloat(PlayerDot.HashPara.forward, forward);
		animator.SetFloat(PlayerDot.HashPara.jump, -1);
		col.material = zeroFriction;
		sound.enabled = false;
	}

	void OnDisable(){
		animator.SetBool(PlayerDot.HashPara.customState, false);
		animator.SetBool(PlayerDot.HashPara.slide, false);
		sound.enabled = true;
	}

	public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos){
		if (slideArea) {
			if (!slideArea.gameObject.activeInHierarchy) {
				// If the area is deactivated, no exit event will come, so one is sent to this
				// object's components; this component's own handler then clears the stored area.
				BroadcastMessage("OnTriggerExit", _slideCol);
				return;
			}

			velocity = rig.velocity;
			if (!GroundCheck()) {
				rig.useGravity = true;
				// Unity gravity already applies once, so only the surplus is added; with a
				// multiplier of 2 the extra force equals Physics.gravity.
				Vector3 extraGravityForce = (Physics.gravity * gravityMultiplier) - Physics.gravity;
				rig.AddForce(extraGravityForce);
				if (TryJump(jump)) {
					Jump();
					// An airborne jump keeps the current velocity and only replaces its y with
					// jumpPower.
					rig.velocity = velocity;
				}
				return;
			}
			// Gravity is switched off on the ground because velocity is set directly every frame.
			rig.useGravity = false;

			forward += Time.deltaTime * forwardSpeed;
			animator.SetFloat(PlayerDot.HashPara.forward, forward);
			// With the default gravity of -9.81, the player is driven 9.81 units per second
			// against the area's right axis.
			velocity = slideArea.right * gravity;
			if (TryJump(jump)) {
				Jump();
			}
			rig.velocity = velocity;
			// Zeroing the local z moves the player back onto the area's centre plane.
			Vector3 pos = slideArea.InverseTransformPoint(rig.position);
			pos.z = 0;
			rig.position = slideArea.TransformPoint(pos);
		}
	}

	bool GroundCheck () {
		// The check is skipped while the player rises faster than half the jump power, so it does
		// not land right after jumping.
		if (rig.velocity.y < jumpPower*0.5f) {
			Ray ray = new Ray(transform.position+Vector3.up*0.5f, Vector3.down);
			RaycastHit[] hits = Physics.RaycastAll(ray, 3, mask);
			foreach (RaycastHit hit in hits) {
				
				if (!hit.collider.isTrigger) {
					// The ray starts 0.5 units above the player, so a distance above 0.8 means the
					// ground is more than 0.3 units below; the player is then eased down toward
					// it.
					if (hit.distance > 0.8f) {
						transform.position = Vector3.Lerp(transform.position, hit.point, Time.deltaTime*5);
					}
					Platform findPlatform = hit.collider.GetComponentInParent<Platform>();
					if (findPlatform) {
						platform = findPlatform;
					}

					lastGroundTime = Time.time;
					return true;
				}
			}
		}
		return false;
	}

	bool TryJump(bool jump){
		// A jump is accepted only while it is pressed within jumpGraceTime seconds of the last
		// ground hit.
		if (!jump || Time.time > lastGroundTime + jumpGraceTime ) {
			return false;
		}
		return true;
	}

	void Jump(){
		onGround = false;
		animator.SetBool(PlayerDot.HashPara.customState, false);
		animator.SetBool(PlayerDot.HashPara.slide, false);
		animator.SetBool(PlayerDot.HashPara.onGround, false);
		animator.SetFloat(PlayerDot.HashPara.jump, 5);
		animator.SetFloat(PlayerDot.HashPara.jumpLeg, 1);
		velocity.y = jumpPower;
		// Moving the last ground time back by one grace period ends the jump window unless ground
		// is found again.
		lastGroundTime -= jumpGraceTime;
	}

	void OnTriggerEnter(Collider c){
		if (c.CompareTag("Slide")) {
			_slideCol = c;
			Vector3 newDirection = slideArea.right;
			// Flattening y keeps the player upright while it faces down the slope.
			newDirection.y = 0;

			Vector3 origin = Camera.main.WorldToScreenPoint(transform.position);
			Vector2 platformPosition;
			Platform findPlatform = Platform.GetPlatformPlane(origin, origin + Vector3.down*100, out platformPosition);
			if (findPlatform) {
				platform = findPlatform;
				player.forwardInput = 1;
			}

			transform.rotation = Quaternion.LookRotation(newDirection.normalized, Vector3.up);	
		}
	}

	void OnTriggerExit(Collider c){
		if (c.Equals(_slideCol) && c.CompareTag("Slide")) {
			_slideCol = null;
		}
	}
	#endregion
}
