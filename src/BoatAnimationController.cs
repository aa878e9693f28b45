using UnityEngine;

/// <summary>
/// An obstacle the boat hits plays its hit animation.
/// </summary>
public class BoatAnimationController : MonoBehaviour {

	public string stateName = "Hit";

	private Animator anim;
	private int hashState;

	void Awake () {
		anim = GetComponent<Animator>();
		hashState = Animator.StringToHash(stateName);
	}

	public void Animate () {
		anim.Play(hashState, -1, 0);
	}
}
