using UnityEngine;

/// <summary>
/// The hum of the lightning ray: each strike brings it back to full volume, and it fades out over
/// fadeTime seconds, then stops.
/// </summary>
public class RaySoundAnimator : MonoBehaviour {

	public AudioSource source;
	public float maxVolume = 1f;
	public float fadeTime = 2f;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
		enabled = false;
	}

	void Update () {
		source.volume = Mathf.MoveTowards(source.volume, 0, maxVolume * Time.deltaTime / fadeTime);
		if(source.volume <= 0) {
			source.Stop();
			enabled = false;
		}
	}

	public void UpdateVolume () {
		source.volume = maxVolume;
		if(!source.isPlaying)
			source.Play();
		enabled = true;
	}
}
