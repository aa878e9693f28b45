using UnityEngine;

/// <summary>
/// Pulls the boat into a whirlpool: it eases onto the whirlpool's lerp point, then goes under its
/// boat parent and turns round the pivot while the whirlpool and the boat play their sinking
/// animations, until respawn stops it.
/// </summary>
public class BoatSpinning : MonoBehaviour {

	public float lerpSpeed = 3f;
	public float spinSpeed = 180f;

	private PlayerBoat boat;
	private Whirlpool whirlpool;
	private Transform parent;
	private bool attached;

	void Awake () {
		boat = GetComponent<PlayerBoat>();
		parent = transform.parent;
		enabled = false;
	}

	void Update () {
		if(!attached) {
			transform.position = Vector3.MoveTowards(transform.position, whirlpool.lerpTransform.position, lerpSpeed * Time.deltaTime);
			if((transform.position - whirlpool.lerpTransform.position).sqrMagnitude <= 0) {
				transform.parent = whirlpool.boatParent;
				attached = true;
			}
		}
		else {
			transform.RotateAround(whirlpool.pivot.position, whirlpool.pivot.up, spinSpeed * Time.deltaTime);
		}
	}

	public void StartSpinning (Whirlpool w) {
		whirlpool = w;
		attached = false;
		enabled = true;
		whirlpool.StartAnimation();
		if(boat && boat.anim)
			boat.anim.Play(boat.sinkTwist);
	}

	public void StopSpinning () {
		enabled = false;
		attached = false;
		whirlpool = null;
		transform.parent = parent;
	}
}
