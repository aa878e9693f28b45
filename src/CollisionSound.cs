using UnityEngine;

/// <summary>
/// Plays one of its collision clips at random.
/// </summary>
public class CollisionSound : MonoBehaviour {

	public AudioSource source;
	public AudioClip[] clips;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlaySound () {
		if(clips.Length > 0)
			source.clip = clips[Random.Range(0, clips.Length)];
		source.Play();
	}

	public void StopSound () {
		source.Stop();
	}
}
