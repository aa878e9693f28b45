/*
 * Kills the player when a collider on layer 9 hits this object, and goes inert after its first
 * collision with anything else until a respawn calls ReInit. Each handled collision also fires the
 * optional RandomSoundTimer.
 */
using UnityEngine;

public class Branch : MonoBehaviour, IRespawn {
	private bool collided;
	private RandomSoundTimer soundPlayer;

	void Awake () {
		Respawn.AddToPreRespawnList(this);
		soundPlayer = GetComponent<RandomSoundTimer>();
	}

	void OnCollisionEnter(Collision c) {
		if(collided) {
			return;
		}

		// A layer-9 hit does not set collided, so repeated player hits keep sending PlayerKilled.
		if(c.collider.gameObject.layer == 9) {
			PlayerDot.instance.SendMessage("PlayerKilled", SendMessageOptions.DontRequireReceiver);
		} else {
			collided = true;
		}

		if(soundPlayer != null) {
			soundPlayer.OnActivatorEnter();
		}
	}
	
	void IRespawn.ReInit ()
	{
		collided = false;
		if(soundPlayer != null) {
			soundPlayer.OnActivatorRestart();
		}
	}
}
