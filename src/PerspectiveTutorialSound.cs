/*
 * Plays the source's clip once each time the camera's normalPosition moves into the box from minX
 * to maxX and minY to maxY, checked only while the player is inside the trigger.
 */
using UnityEngine;

public class PerspectiveTutorialSound : MonoBehaviour {

	public float minX,maxX,minY,maxY;
	public AudioSource source;

	private Camera3D cam;
	private bool connected;

	private void Awake () {
		cam = Camera.main.GetComponent<Camera3D>();
		enabled = false;
	}
	
	private void Update () {
		bool lastConnected = connected;
		connected = cam.normalPosition.x >= minX && cam.normalPosition.x <= maxX && cam.normalPosition.y >= minY && cam.normalPosition.y <= maxY;
		if (!lastConnected && connected) {
			Utiles.ApplySoundMods(source);
			source.PlayOneShot(source.clip);
		}
	}
	
	private void OnTriggerEnter (Collider c) {
		if (Utiles.IsPlayer(c)) {
			enabled = true;
			// Cleared on entry so a camera already inside the box plays on the first frame.
			connected = false;
		}
	}
	
	private void OnTriggerExit (Collider c) {
		if (Utiles.IsPlayer(c)) {
			enabled = false;
		}
	}
}
