/*
 * Points a disabled camera at a render texture and renders it manually whenever this object is
 * about to be drawn.
 */
using UnityEngine;

public class CameraToTexture : MonoBehaviour
{
    public Camera cam;
    public RenderTexture tex;
    void Start()
    {
        cam.targetTexture = tex;
        cam.enabled = false;
    }
    void OnWillRenderObject()
    {
        cam.Render();
    }
}
