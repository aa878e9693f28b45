using UnityEngine;

/// <summary>
/// Puts its object back where it started when the player respawns; local keeps the position
/// relative to the parent, for objects that leave it and get it back on respawn.
/// </summary>
public class RepositionOnDeath : MonoBehaviour, IRespawn
{
    public bool local;

    Vector3 position;
    Quaternion rotation;

    void Awake()
    {
        position = local ? transform.localPosition : transform.position;
        rotation = local ? transform.localRotation : transform.rotation;
        // A later queue than the default, so objects such as Detach have their parent back first.
        Respawn.AddToRespawnList(this, 1);
    }

    public void ReInit()
    {
        if (local)
        {
            transform.localPosition = position;
            transform.localRotation = rotation;
        }
        else
        {
            transform.position = position;
            transform.rotation = rotation;
        }
    }
}
