/// <summary>
/// Contract for asking whether work has finished, and for the finish.
/// </summary>
public interface IReady {
    bool HasFinished();
    void OnFinish();
}
