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

    bool playerOnKite;

    void Awake()
    {
        platform = GetComponent<Platform>();
    }

    void Update()
    {
        if (playerOnKite)
        {
            transform.Rotate(Vector3.up, playerDir * Time.deltaTime, Space.World);
        }
    }

    public void OnPlayerEnter()
    {
        playerOnKite = true;
    }

    public void OnPlayerExit()
    {
        playerOnKite = false;
        playerDir = 0;
    }
}
