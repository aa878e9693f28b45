/*
 * Caches this object's Animator and plays its Boat Position state when StartAnimation is called.
 */
using UnityEngine;

public class Whirlpool : MonoBehaviour {

	public Transform pivot;
	public Transform boatParent;
	public Transform lerpTransform;

	private Animator anim;

	private int hashPara = Animator.StringToHash("Boat Position");

	public void Awake(){
		anim = GetComponent<Animator>();
	}

	public void StartAnimation(){
		anim.Play(hashPara);
	}
}
