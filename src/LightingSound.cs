/// <summary>
/// Plays one of its thunder clips at random on every strike.
/// </summary>
public class LightingSound : CollisionSound {
}
