/*
 * After delay seconds, sets the player's activate flag to activatePlayer, and optionally its
 * platform and the accelerometer camera controller's enabled state. It is triggered by OnEnd or by
 * OnStart, depending on onEnd.
 */
using UnityEngine;

public class PlayerActivator : MonoBehaviour, INotify {
    public bool activatePlayer;
    public bool perspective;
    public bool activatePerspective;
    public float delay;
    public Platform changePlatform;
    public bool onlyOnce;
    public bool onEnd = true;

    private bool used;

    public void DeactivatePlayer()
    {
        PlayerDot.instance.activate = activatePlayer;

        if (changePlatform)
        {
            PlayerDot.instance.platform = changePlatform;
        }
        // perspective decides whether the camera controller is touched at all; activatePerspective
        // is the value it gets.
        if (perspective)
        {
            AcelerometerCameraController.instance.enabled = activatePerspective;
        }
    }

    #region INotify implementation
    public void OnEnd()
    {
        // used is set whenever a change is scheduled, but it only blocks later calls when onlyOnce
        // is set.
        if (onlyOnce && used)
        {
            return;
        }
        if (onEnd)
        {
            used = true;
            Invoke("DeactivatePlayer", delay);
        }
    }

    public void OnStart()
    {
        if (onlyOnce && used)
        {
            return;
        }
        if (!onEnd)
        {
            used = true;
            Invoke("DeactivatePlayer", delay);
        }
    }

    public void OnReturn()
    {
        
    }

    public void OnCancel()
    {
        
    }

    public void OnExit()
    {
        
    }
    #endregion
}
