/*
 * When the player enters, moves the player and the camera rig by the shift that carries this
 * trigger onto loopPosition, so both keep their positions relative to it. It can also set the
 * player's platform and notify the listed IK objects.
 */
using UnityEngine;

public class LoopArea : MonoBehaviour {
	public Transform loopPosition;
	public Platform platform;
	public NPCIK[] notifyIK;

	void OnTriggerEnter(Collider c){
		if(c.gameObject.layer == 9){
			Vector3 posPlayer = loopPosition.position - (transform.position - PlayerDot.instance.transform.position);
			Vector3 posCamera = loopPosition.position - (transform.position - Camera.main.transform.parent.position);

			PlayerDot.instance.transform.position = posPlayer;
			Camera.main.transform.parent.position = posCamera;

			if (platform)
				PlayerDot.instance.platform = platform;

			foreach(NPCIK n in notifyIK)
				n.Rotate();
		}
	}
}
