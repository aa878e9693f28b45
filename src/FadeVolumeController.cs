using UnityEngine;

/// <summary>
/// Fades its source in to the volume asked for, or out to silence and then stops it, over
/// fadeTime seconds for the whole range.
/// </summary>
public class FadeVolumeController : MonoBehaviour {

	public AudioSource source;
	public float fadeTime = 1f;

	private float targetVolume;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
		enabled = false;
	}

	void Update () {
		source.volume = Mathf.MoveTowards(source.volume, targetVolume, Time.deltaTime / fadeTime);
		if(source.volume == targetVolume) {
			if(targetVolume <= 0)
				source.Stop();
			enabled = false;
		}
	}

	public void PlaySound (float volume) {
		if(!source.isPlaying) {
			source.volume = 0;
			source.Play();
		}
		targetVolume = volume;
		enabled = true;
	}

	public void StopSound () {
		targetVolume = 0;
		enabled = true;
	}
}
