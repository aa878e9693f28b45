/*
 * Plays an ambient sound only on the first layer-9 trigger entry. It registers with Respawn so
 * that ReInit can arm it again.
 */
using UnityEngine;

public class OnPlayerKite : MonoBehaviour, IRespawn {

	public FadeVolumeController soundController;
	private bool activated;
	
	private void Awake(){
		Respawn.AddToRespawnList(this, 0); 
		activated = true;
	}
	
	private void OnTriggerEnter (Collider c){
		if(c.gameObject.layer == 9){
			activeSoundAmbient ();
		}
	}
	
	private void activeSoundAmbient(){
		if(activated){
			soundController.PlaySound(1f);	
			// Stays disarmed until ReInit runs.
			activated = false;
		}
		
	}
	
	public void ReInit(){
		activated = true;
	}
		
}
