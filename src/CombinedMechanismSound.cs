using UnityEngine;

/// <summary>
/// Loops the moving sound while the combined mechanism carries its mechanisms.
/// </summary>
public class CombinedMechanismSound : MonoBehaviour {

	public AudioSource source;
	public AudioClip mechanismSound;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlayMechanismSound () {
		source.clip = mechanismSound;
		source.loop = true;
		source.Play();
	}

	public void StopMechanismSound () {
		source.Stop();
	}
}
