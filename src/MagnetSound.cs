using UnityEngine;

/// <summary>
/// Plays the clip of the state the magnet moves to; stateClips is indexed by state id.
/// </summary>
public class MagnetSound : MonoBehaviour {

	public AudioSource source;
	public AudioClip[] stateClips;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlaySound (int fromState, int toState) {
		if(fromState == toState)
			return;
		source.clip = stateClips[toState];
		source.Play();
	}
}
