/// <summary>
/// Contract for the answers to a yes/no alert, one callback each.
/// </summary>
public interface IAlertYesNo {
    void OnClickYes();
    void OnClickNo();
}
