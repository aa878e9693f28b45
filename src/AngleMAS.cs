/*
 * Each frame sets the local Z rotation to amplitud·cos(omega·Time.time + phi) degrees, a simple
 * harmonic swing.
 */
using UnityEngine;

public class AngleMAS : MonoBehaviour {
	public float amplitud;
	public float omega;
	public float phi;
	public float angle;

	void Update() {
		float t = omega * Time.time + phi;
		angle = amplitud * Mathf.Cos(t);
		Vector3 rot = transform.localEulerAngles;
		rot.z = angle;
		transform.localEulerAngles = rot;
	}
}
