/// <summary>
/// Plays one of its clips at random when activated; with no clips it plays the source's own clip,
/// so a caller may set source.clip first.
/// </summary>
public class RandomSoundTimer : CollisionSound, IActivable {

	public void OnActivatorEnter () {
		PlaySound();
	}

	public void OnActivatorRestart () {
		StopSound();
	}
}
