/*
 * Runs a camera focus with time frozen. Activation stores the camera's parent and position,
 * reparents it, sets timeScale to 0, hides the GUI and plays an animation whose events drive the
 * rest. AnimationMid sends the camera back toward the stored position. AnimationEnd or ReInit
 * restore the parent, time scale and GUI.
 */
using UnityEngine;

public class FocusController : MonoBehaviour, IRespawn, IActivable {

	public GameObject gui;
	public Transform cam;
	public Transform camParent;
	public Transform camPosition;

	Transform prevCamParent;
	Vector3 prevCamPos;

	bool returning;

	Animator anim;
	int hashPara = Animator.StringToHash ("Focus Dragon");

	void Awake () {
		anim = GetComponent<Animator> ();
	}

	void Update () {
		// The camera covers a fixed 20% of the remaining distance each frame with no time factor,
		// so it still moves while timeScale is 0.
		if (returning)
			cam.position = Vector3.Lerp (cam.position, prevCamPos, 0.2f);
		else
			cam.position = Vector3.Lerp (cam.position, camPosition.position, 0.2f);
	}

	public void AnimationMid () {
		returning = true;

	}

	public void AnimationEnd () {
		enabled = false;
		cam.SetParent (prevCamParent);
		Time.timeScale = 1f;
		gui.SetActive (true);
	}

	public void ReInit () {
		returning = false;
		cam.SetParent (prevCamParent);
		Time.timeScale = 1f;
		gui.SetActive (true);
		gameObject.SetActive (false);
	}

	public void OnActivatorEnter () {
		gameObject.SetActive (true);
		enabled = true;
		returning = false;
		prevCamPos = cam.position;
		prevCamParent = cam.parent;
		cam.SetParent (camParent);
		Time.timeScale = 0f;
		gui.SetActive (false);
		anim.Play (hashPara);
	}

	public void OnActivatorRestart () { }
}
