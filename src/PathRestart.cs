/*
 * Registers for respawn and, on ReInit, restarts its CameraPathAnimator from the start, optionally
 * deactivating the GameObject; each activator entry toggles whether that restart happens.
 */
using UnityEngine;

[RequireComponent(typeof(CameraPathAnimator))]
public class PathRestart : MonoBehaviour, IRespawn, IActivable {

	CameraPathAnimator path;
	public bool respawn = true;

	public bool disableGameObject;

	void Awake () {
		path = GetComponent<CameraPathAnimator> ();
		if (path)
			Respawn.AddToRespawnList (this);
	}

	public void ReInit () {
		if (!respawn)
			return;
		
		path.Stop ();
		path.Seek (0f);
		path.Play ();
		if (disableGameObject)
			gameObject.SetActive (false);
	}

	public void OnActivatorEnter () {
		respawn = !respawn;
	}

	public void OnActivatorRestart () { }
}
