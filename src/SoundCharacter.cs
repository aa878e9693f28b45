using UnityEngine;

/// <summary>
/// The player's sounds: keeps the sound set of the ground it walks on and plays the wobble.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundCharacter : MonoBehaviour
{
    public AudioClip wobbleSound;

    AudioSource source;
    AudioMaterial soundSet;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void ChangeSoundSet(AudioMaterial set)
    {
        soundSet = set;
    }

    public void PlayWobble()
    {
        source.PlayOneShot(wobbleSound);
    }
}
