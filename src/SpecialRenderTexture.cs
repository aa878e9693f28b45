/*
 * In Awake, creates a screen-sized render texture with a 24-bit depth buffer, renders cam into it
 * and shows it through uiTexture. The size is fixed when the texture is created. OnDestroy
 * releases its GPU memory and destroys the texture object.
 */
using UnityEngine;

public class SpecialRenderTexture: MonoBehaviour {

    public UITexture uiTexture;
    public Camera cam;

    RenderTexture texture;

    // Use this for initialization
    void Awake() {
        texture = new RenderTexture(Screen.width, Screen.height, 24);

        uiTexture.mainTexture = texture;
        uiTexture.color = Color.white;
        cam.targetTexture = texture;
    }
    void OnDestroy() {
        if(texture != null) {
            texture.Release();
            Destroy(texture);
        }
    }
}
