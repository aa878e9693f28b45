/// <summary>
/// Contract of two callbacks marking a load's start and end.
/// </summary>
public interface ILoadingScreen {
    void OnLoadStart();
    void OnLoadEnd();
}
