/// <summary>
/// Contract of a single call that applies sound modifications.
/// </summary>
public interface ISoundModifier {
    void ApplyModifications();
}
