/// <summary>
/// Contract of one callback that receives the new life count.
/// </summary>
public interface ILife {
    void OnLifeChanged(int life);
}
