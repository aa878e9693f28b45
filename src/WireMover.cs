/*
 * Moves a parent transform along a wire in the wire's local space. Local x is bounded at -1 and 1,
 * and y comes from the wire's curve, mirrored after each end is reached. A mover that can return
 * reverses at each end while the Turning coroutine spins its lift a full circle. Otherwise it
 * starts disabled, a layer-9 trigger starts it, it stops at the end, and ReInit puts it back.
 */
using UnityEngine;

public class WireMover : MonoBehaviour, IRespawn, IActivable {

	public float speed;
	public float turnSpeed = 1f;
	public Transform parent;
	public WireController wire;
	public Platform platform;

	public Transform lift;
	public Vector3 rotatingAxis = Vector3.up;

	public bool canReturn;

	public bool respawnable;

	public float positionX;

	bool atEnd;

	Vector3 startPosition;
	Vector3 position {
		get {
			return wire.transform.InverseTransformPoint (parent.position);
		}
		set {
			parent.position = wire.transform.TransformPoint (value) ;
		}
	}

	void Awake () {
		if (!canReturn)
			enabled = false;
		// Speed is given in world units and converted to local units per second; speed 2 on a wire
		// scaled 4 gives 0.5, so crossing from -1 to 1 takes 4 s.
		speed /= wire.transform.localScale.x;
		startPosition = position;

		if (respawnable)
			Respawn.AddToRespawnList (this);
	}

	void FixedUpdate () {
		Vector3 position = this.position + Vector3.right * speed * Time.deltaTime;
		// atEnd flips at each end, so the next pass follows the curve mirrored.
		position.y = wire.curve.Evaluate (position.x) * (atEnd ? -1 : 1);
		if (position.x > 1 && speed > 0 || position.x < -1 && speed < 0) {
			position.x = speed > 0 ? 1 : -1;
			if (canReturn)
				StartCoroutine (Turning ());
			else
				enabled = false;
			atEnd = !atEnd;
		}
		this.position = position;
	}

	System.Collections.IEnumerator Turning () {
		speed *= -1;
		if (platform)
			platform.SetActive (false);

		float currentAngle = 0;
		while (Mathf.Abs(currentAngle) < 360) {
			yield return new WaitForFixedUpdate ();
			float delta = Time.deltaTime * turnSpeed;
			float newAngle = currentAngle + delta;
			// The last step is clamped so the lift turns exactly 360 degrees; at 350 with a step
			// of 15, it rotates 10.
			if (Mathf.Abs(newAngle) >= 360)
				delta = 360 - currentAngle;
			currentAngle = newAngle;
			lift.Rotate (rotatingAxis, delta);
		}

		if (platform)
			platform.SetActive (true);
	}

	void OnTriggerEnter (Collider c) {
		if (canReturn || atEnd)
			return;

		if (c.gameObject.layer == 9)
			enabled = true;
	}

	void OnTriggerExit (Collider c) {
		if (c.gameObject.layer == 9)
			PlayerDot.instance.RemovePlatform ();
	}

	System.Collections.IEnumerator ExitPlayer () {
		yield return new WaitForSeconds (0.5f);
		PlayerDot.instance.RemovePlatform ();
	}

	public void ReInit () {
		if (!canReturn) {
			position = startPosition;
			enabled = atEnd = false;
		}
	}

	public void OnActivatorEnter () {
		Respawn.RemoveFromRespawnList (this);
	}

	public void PositionSelf () {
		Vector3 position = Vector3.zero;
		position.x = positionX;
		position.y = wire.curve.Evaluate (position.x);
		position.z = 0;
		this.position = position;
	}

	public void OnActivatorRestart () { }
}
