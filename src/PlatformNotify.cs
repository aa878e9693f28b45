/*
 * Sets the active state of a group of Platform objects in response to notifications. OnStart or
 * OnEnd, chosen by onEnd, sets them to enablePlatforms. OnReturn sets the opposite when
 * reverseOnReturn is set, and a respawn restores the opposite when respawnable is set. Switches
 * can be delayed through Invoke.
 */
using UnityEngine;

public class PlatformNotify : MonoBehaviour, INotify, IRespawn {
    public Platform[] platforms;
    public bool enablePlatforms;
    public bool respawnable;
    public bool onEnd = true;
    public bool reverseOnReturn;
    public float delay;
    public float returnDelay;

    void Awake()
    {
        Respawn.AddToRespawnList(this, 0);
    }

    private void TogglePlatforms()
    {
        foreach (Platform p in platforms)
        {
            p.SetActive(enablePlatforms);
        }
    }

    private void ReturnPlatforms()
    {
        foreach (Platform p in platforms)
        {
            p.SetActive(!enablePlatforms);
        }
    }

    public void OnStart()
    {
        if (!onEnd)
        {
            // A delay no longer than the current frame's time is applied at once instead of
            // through Invoke.
            if (delay > Time.deltaTime)
            {
                Invoke("TogglePlatforms", delay);
            }
            else
            {
                TogglePlatforms();
            }
        }
    }

    public void OnEnd()
    {
        if (onEnd)
        {
            if (delay > Time.deltaTime)
            {
                Invoke("TogglePlatforms", delay);
            }
            else
            {
                TogglePlatforms();
            }
        }
    }

    public void OnReturn()
    {
        if (reverseOnReturn)
        {
            if (returnDelay > Time.deltaTime)
            {
                Invoke("ReturnPlatforms", returnDelay);
            }
            else
            {
                ReturnPlatforms();
            }
        }
    }

    public void ReInit()
    {
        if (respawnable)
        {
            // Cancelling pending toggles keeps a delayed switch from firing after the respawn has
            // restored the platforms.
            CancelInvoke();
            foreach (Platform p in platforms)
            {
                p.SetActive(!enablePlatforms);
            }
        }
    }

    #region INotify implementation
    public void OnCancel()
    {
        
    }

    public void OnExit()
    {
    }
    #endregion
}
