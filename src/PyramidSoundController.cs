using UnityEngine;

public class PyramidSoundController : MonoBehaviour
{
    public AudioSource source;
    public AudioClip stopSound;

    void Awake()
    {
        if (!source)
        {
            source = GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Played when the pyramid's pieces lock together.
    /// </summary>
    public void PlayStopSound()
    {
        source.clip = stopSound;
        source.Play();
    }
}
