/// <summary>
/// Contract of five parameterless notifications: start, end, return, cancel, exit.
/// </summary>
public interface INotify {
    void OnStart();
    void OnEnd();
    void OnReturn();
    void OnCancel();
    void OnExit();
}
