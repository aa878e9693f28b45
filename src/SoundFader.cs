/// <summary>
/// Fades its source in to maxVolume while Play keeps being called and out to a stop after Stop.
/// </summary>
public class SoundFader : FadeVolumeController {

	public float maxVolume = 1f;

	/// <summary>
	/// Safe to call every frame: a source already playing goes on where it is.
	/// </summary>
	public void Play () {
		PlaySound(maxVolume);
	}

	public void Stop () {
		StopSound();
	}
}
