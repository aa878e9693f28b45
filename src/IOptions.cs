/// <summary>
/// Contract of callbacks given the OptionsGUI when loaded and when changed.
/// </summary>
public interface IOptions {
    void OnOptionsLoaded(OptionsGUI options);
    void OnOptionsChanged(OptionsGUI options);
}
