/*
 * Tells the assigned LiftSoundController to play its entry sound each time a layer-9 collider
 * enters this trigger.
 */
using UnityEngine;

public class OnPlayerLisftEntry : MonoBehaviour {
	public LiftSoundController soundController;
	
	private void OnTriggerEnter (Collider c){
		if(c.gameObject.layer == 9){
			 soundController.PlaySoundEnter();
		}
	}
}
