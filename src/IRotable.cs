public interface IRotable {
    void RotateRight();
    void RotateLeft();
}
