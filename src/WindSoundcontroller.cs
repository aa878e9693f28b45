using UnityEngine;

/// <summary>
/// Loops the wind while a force blows and fades it out to a stop when it calms.
/// </summary>
public class WindSoundcontroller : MonoBehaviour
{
	public AudioSource source;
	public float maxVolume = 1f;
	public float fadeTime = 1f;

	void Awake()
	{
		if (!source)
			source = GetComponent<AudioSource>();
		enabled = false;
	}

	void Update()
	{
		source.volume = Mathf.MoveTowards(source.volume, 0, maxVolume * Time.deltaTime / fadeTime);
		if (source.volume <= 0)
		{
			source.Stop();
			enabled = false;
		}
	}

	public void PlayWindSound()
	{
		enabled = false;
		source.volume = maxVolume;
		source.loop = true;
		if (!source.isPlaying)
			source.Play();
	}

	public void StopSound()
	{
		if (source.isPlaying)
			enabled = true;
	}
}
