/// <summary>
/// Contract of a single ReInit call, taking nothing, returning nothing.
/// </summary>
public interface IRespawn {
    void ReInit();
}
