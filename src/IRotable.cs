/// <summary>
/// Contract of an initial integer position plus right and left steps.
/// </summary>
public interface IRotable {
    void Init(int pos);
    void RotateRight();
    void RotateLeft();
}
