/*
 * Stops the source, then plays one randomly picked clip as a one-shot.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ParticleSound : MonoBehaviour {
	
	public AudioClip[] clips;
	
	private AudioSource source;
	
	private void Awake() {
		source = GetComponent<AudioSource>();
	}
	
	public void PlaySound() {
		source.Stop();
		// Integer Random.Range excludes its maximum, so the index runs from 0 to Length-1. An
		// empty array plays nothing.
		if(clips.Length > 0) source.PlayOneShot(clips[Random.Range(0, clips.Length)]);
	}

	public void StopSound() {
		source.Stop();
	}
}
