using UnityEngine;

/// <summary>
/// A kite the player rides: KiteState sets playerDir while riding and the kite turns by it, in
/// degrees per second.
/// </summary>
public class KiteController : MonoBehaviour
{
    [HideInInspector]
    public float playerDir;
    [HideInInspector]
    public Platform platform;

    bool player;

    void Awake()
    {
        platform = GetComponent<Platform>();
    }

    void Update()
    {
        if (player)
        {
            transform.Rotate(Vector3.up, playerDir * Time.deltaTime, Space.World);
        }
    }

    public void OnPlayerEnter()
    {
        player = true;
    }

    public void OnPlayerExit()
    {
        player = false;
        playerDir = 0;
    }
}
