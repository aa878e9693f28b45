using UnityEngine;

/// <summary>
/// Plays one of its clips at random when activated; with no clips it plays the source's own clip,
/// so a caller may set source.clip first.
/// </summary>
public class RandomSoundTimer : MonoBehaviour, IActivable {

	public AudioSource source;
	public AudioClip[] clips;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void OnActivatorEnter () {
		if(clips.Length > 0)
			source.clip = clips[Random.Range(0, clips.Length)];
		source.Play();
	}

	public void OnActivatorRestart () {
		source.Stop();
	}
}
