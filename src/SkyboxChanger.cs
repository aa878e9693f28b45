/*
 * Swaps the scene's render-settings skybox to the assigned material delay seconds after OnEnd;
 * every other notification is ignored.
 */
using UnityEngine;

public class SkyboxChanger : MonoBehaviour, INotify {
    public Material skybox;
    public float delay;

    private void ChangeSkybox()
    {
        RenderSettings.skybox = skybox;
    }
    #region INotify implementation

    public void OnStart()
    {
        
    }

    public void OnEnd()
    {
        Invoke("ChangeSkybox", delay);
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
