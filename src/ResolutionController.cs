/*
 * Renders the listed cameras at reduced resolution when the options' factor is 0.9 or less. The
 * output goes into a temporary render texture scaled by that factor and is shown through a
 * UITexture. Above 0.9 the cameras draw to the screen again and the texture is hidden. Only the
 * first OnOptionsLoaded acts, and later changes come through OnOptionsChanged. GetCameras, an
 * editor button, fills cams with every camera except firstUICam.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResolutionController: MonoBehaviour, IOptions {

    public bool enableEffect = true;

    private RenderTexture renderTexture;
    
    public Camera[] cams;
    public Camera firstUICam;
    public UITexture texture;

    private float lastRes;
    private bool initialized = false;

    void Awake() {
        // When the effect is disabled no listener is registered, so no option ever changes the
        // rendering.
        if(!enableEffect) {
            return;
        }
        initialized = false;

        OptionsGUI.AddOnOptionsListener(this);
        texture.color = Color.white;
    }

    public void EnableRes() {
        // The previous texture is released first, so repeated changes do not pile up temporary
        // textures.
        if(renderTexture != null) {
            RenderTexture.ReleaseTemporary(renderTexture);
        }

        // On a 1920×1080 screen a factor of 0.5 gives a 960×540 texture with a 24-bit depth
        // buffer.
        renderTexture = RenderTexture.GetTemporary((int)(Screen.width * lastRes), (int)(Screen.height * lastRes), 24);
        	
        for(int i = 0; i < cams.Length; i++) {
            cams[i].targetTexture = renderTexture;
        }

        texture.gameObject.SetActive(true);
        texture.mainTexture = renderTexture;
    }

    public void DisableRes() {
        // Clearing the field stops OnDestroy from releasing the same texture again.
        if(renderTexture != null) {
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null;
        }

        for(int i = 0; i < cams.Length; i++) {
            cams[i].targetTexture = null;
        }
		
        texture.gameObject.SetActive(false);
    }
    
    void OnDestroy() {
        if(renderTexture != null) {
            RenderTexture.ReleaseTemporary(renderTexture);
        }
    }

    public void OnOptionsLoaded(OptionsGUI options) {
        // Later load notifications are ignored; only the first load applies the option.
        if(initialized) {
            return;
        }
        initialized = true;
        OnOptionsChanged(options);
    }

	public void OnOptionsChanged(OptionsGUI options) {
		lastRes = options.resolution;
        if(lastRes > 0.9f) {
            DisableRes();
        }
        else {
            EnableRes();
        }
    }

    [EditorButton]
    private void GetCameras() {
        List<Camera> l = new List<Camera>(FindObjectsOfType<Camera>());

        for(int i = 0; i < l.Count; i++) {
            if(l[i].Equals(firstUICam)) {
                l.RemoveAt(i);
                // Stepping back keeps the loop from skipping the element that moves into the
                // removed slot.
                i--;
            }
        }

        cams = l.ToArray();
    }
}
