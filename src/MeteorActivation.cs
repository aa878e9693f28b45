using UnityEngine;

/// <summary>
/// The meteor's sound: MeteorController plays the impact through SoundController when it lands.
/// </summary>
public class MeteorActivation : MonoBehaviour {

	public MeteorSound SoundController;

	[System.Serializable]
	public class MeteorSound {
		public AudioSource source;
		public AudioClip[] collisionClips;

		public void PlayCollisionSound () {
			if(collisionClips.Length > 0)
				source.clip = collisionClips[Random.Range(0, collisionClips.Length)];
			source.Play();
		}
	}
}
