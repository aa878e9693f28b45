/// <summary>
/// Contract of two parameterless callbacks: entering an activator, and restarting.
/// </summary>
public interface IActivable {
    void OnActivatorEnter();
    void OnActivatorRestart();
}
