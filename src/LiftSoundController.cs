/*
 * Plays the enter clip on an AudioSource, falling back to this object's own source.
 */
using UnityEngine;

public class LiftSoundController : MonoBehaviour {

	public AudioSource source;
	public AudioClip enterSound;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlaySoundEnter () {
		source.clip = enterSound;
		source.Play();
	}
}
