using UnityEngine;

/// <summary>
/// The boat's hit sounds: one for a hit it survives, one for the hit that sinks it.
/// </summary>
public class BoatSound : MonoBehaviour {

	public AudioSource source;
	public AudioClip collisionSound;
	public AudioClip collisionDeathSound;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlayCollisionSound () {
		source.clip = collisionSound;
		source.Play();
	}

	public void PlayCollisionDeathSound () {
		source.clip = collisionDeathSound;
		source.Play();
	}
}
