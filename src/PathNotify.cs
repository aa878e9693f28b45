/*
 * On an end notification, plays the assigned camera path and seeks it back to its start.
 */
using UnityEngine;

public class PathNotify : MonoBehaviour, INotify {

	public CameraPathAnimator path;

	public void OnEnd () {
		path.Play ();
		path.Seek (0f);
	}
	public void OnStart () {}
	public void OnReturn () {}
	public void OnCancel () {}
	public void OnExit () {}
}
