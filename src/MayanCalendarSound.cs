/*
 * Puts the open- or close-door clip into one AudioSource and plays it, using this object's source
 * when none is set.
 */
using UnityEngine;

public class MayanCalendarSound : MonoBehaviour {

	public AudioSource source;
	public AudioClip openDoor;
	public AudioClip closeDoor;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlayOpenDoor () {
		source.clip = openDoor;
		source.Play();
	}

	public void PlayCloseDoor () {
		source.clip = closeDoor;
		source.Play();
	}
}
