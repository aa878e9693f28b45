/*
 * Fades a shared material's color from `from` toward `to`, and ties a looping sound's volume to
 * the same fade, for as long as Glow keeps being called each frame. The fade value and the
 * AudioSource are static, so every column shares them. Only the most recently glowed instance is
 * kept enabled. When the calls stop, the fade runs back down, and at zero the script disables
 * itself and stops the sound.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ActivateGlow : MonoBehaviour 
{
	Color		currentColor;
	Material	material;
	Renderer    render;
	bool 		glow = false;
	bool		nextFrame = false;
	/// <summary>
	/// Static, so a newly activated column starts from whatever fade level the previous column
	/// reached.
	/// </summary>
	static float		lerp = 0;
	public Transform 	glowingCenter;
	public float		glowTime = 0.5f;
	public AudioClip	clip;
	static AudioSource	source;
	public AudioMixerGroup mixer;

	static ActivateGlow activated;

	public Color		from;
	public Color		to;

	void Awake()
	{
		render = glowingCenter.GetComponent<Renderer>();
		material = render.sharedMaterial;

		// Only the first instance to wake creates the shared source and sets the starting color;
		// later instances reuse that source with the first instance's clip and mixer.
		if (source == null)
		{
			var go = new GameObject("Glowing Column's Sound");
			go.transform.parent = RuntimeObjectHolder.instance;
			source = go.AddComponent<AudioSource>();
			source.outputAudioMixerGroup = mixer;
			source.playOnAwake = false;
			source.loop = true;
			source.clip = clip;
			if (source.isPlaying)
				source.Stop();

			material.color = from;
		}

		enabled = false;
	}

	void Update()
	{
		if (glow)
		{
			// Example: with glowTime 0.5 at 60 fps, lerp rises by about 0.033 per frame, so a full
			// fade takes half a second.
			lerp = Mathf.Clamp01(lerp + (Time.deltaTime / glowTime));

			// nextFrame keeps glow true for one more Update after Glow; if Glow is not called
			// again, glow drops and the fade starts downward.
			if (nextFrame)
			{
				nextFrame = false;
			}
			else
				glow = false;
		}
		else
		{
			lerp = Mathf.Clamp01(lerp - (Time.deltaTime / glowTime));

			if (lerp <= 0)
			{
				enabled = false;

				if (source.isPlaying)
					source.Stop();
			}
		}

		currentColor = Color.Lerp(from, to, lerp);
		source.volume = lerp;
		material.color = currentColor;
	}

	public void Glow()
	{
		if (activated != null && !activated.Equals(this))
		{
			activated.enabled = false;
		}

		activated = this;

		enabled = true;
		glow = true;
		nextFrame = true;

		if (!source.isPlaying)
			source.Play();
	}
}
