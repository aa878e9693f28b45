using UnityEngine;

/// <summary>
/// Loops the rowing sound while the boat travels; both calls come every so often, so each leaves
/// a source already in that state alone.
/// </summary>
public class BoatNavigationSound : MonoBehaviour {

	public AudioSource source;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlayNavigationSound () {
		if(source.isPlaying)
			return;
		source.loop = true;
		source.Play();
	}

	public void StopNavigationSound () {
		source.Stop();
	}
}
