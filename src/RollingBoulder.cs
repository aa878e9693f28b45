/*
 * Adds speed to the rigidbody's velocity each physics step while enabled; both activator callbacks
 * toggle enabled, so a restart undoes the last enter.
 */
using UnityEngine;

public class RollingBoulder : MonoBehaviour, IActivable {
	public Vector3 speed;
	private Rigidbody rig;

	private void Awake () {
		rig = GetComponent<Rigidbody>();
	}

	private void FixedUpdate () {
		rig.velocity += speed * Time.deltaTime;
	}

	public void OnActivatorEnter () {
		enabled = !enabled;
	}

	public void OnActivatorRestart () {
		enabled = !enabled;
	}
}
