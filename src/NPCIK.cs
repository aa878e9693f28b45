using UnityEngine;

/// <summary>
/// A character of the scenery that turns by a set rotation when the player goes round a loop.
/// </summary>
public class NPCIK : MonoBehaviour
{
    public Vector3 rotation = new Vector3(0, 180, 0);

    public void Rotate()
    {
        transform.Rotate(rotation, Space.World);
    }
}
