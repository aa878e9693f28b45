using UnityEngine;

/// <summary>
/// Fades its source in while Play keeps being called and out to a stop after Stop.
/// </summary>
public class SoundFader : MonoBehaviour {

	public AudioSource source;
	public float maxVolume = 1f;
	public float fadeTime = 0.5f;

	private float targetVolume;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
		enabled = false;
	}

	void Update () {
		source.volume = Mathf.MoveTowards(source.volume, targetVolume, maxVolume * Time.deltaTime / fadeTime);
		if(source.volume == targetVolume) {
			if(targetVolume <= 0)
				source.Stop();
			enabled = false;
		}
	}

	/// <summary>
	/// Safe to call every frame: a source already playing goes on where it is.
	/// </summary>
	public void Play () {
		if(!source.isPlaying) {
			source.volume = 0;
			source.Play();
		}
		targetVolume = maxVolume;
		enabled = true;
	}

	public void Stop () {
		targetVolume = 0;
		enabled = true;
	}
}
