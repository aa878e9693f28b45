/*
 * Sets up a looping AudioSource that starts at zero volume and drives it through Animator states.
 * Playing restarts the clip and switches to MaxVolume. Stopping only switches to DownVolume,
 * without stopping the source.
 */
using UnityEngine;


#pragma warning disable 0168
#pragma warning disable 0219

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Animator))]
public class OnPlayerKiteAmbient : MonoBehaviour, IActivable {

	private AudioSource source;
	private Animator animatorController;
	
	void Awake () {
		source = GetComponent<AudioSource>();
		animatorController = GetComponent<Animator>();
		
		source.loop = true;
		source.playOnAwake = false;
		source.volume = 0f;
	}
	
	public void PlaySoundAmbient() {
		// Stopping first makes the clip restart from its beginning even if it is already playing.
		source.Stop();
		source.Play();
		
		animatorController.Play("MaxVolume");
	}
	
	public void StopSoundAmbient() {
		animatorController.Play("DownVolume");
	}

	public void OnActivatorEnter() {

	}
	
	public void OnActivatorRestart() {

	}
	
}
