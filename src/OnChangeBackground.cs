/*
 * Swaps background sounds once. The first sound plays from Start, and the first layer-9 collider
 * to enter this trigger stops it and starts the next.
 */
using UnityEngine;

public class OnChangeBackground : MonoBehaviour {
	public FadeVolumeController firstBackground; //initial background
	public FadeVolumeController nextBackground; //final background
	private bool enableTrigger;
	
	private void Awake(){
		enableTrigger = true;
	}
	
	private void Start(){
		firstBackground.PlaySound (1f);
	}
	
	private void OnTriggerEnter (Collider c){
		if(c.gameObject.layer == 9 && enableTrigger){
			firstBackground.StopSound();
			nextBackground.PlaySound(1f);
			// Cleared so that later entries do nothing. Nothing in this class sets it back.
			enableTrigger = false;
		}
    }
}
