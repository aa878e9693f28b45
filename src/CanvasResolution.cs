/*
 * Divides the CanvasScaler's reference resolution by the options' resolution factor, on load and
 * on every change. The base value comes from Awake, so repeated changes never compound.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasResolution : MonoBehaviour, IOptions {

	private CanvasScaler scaler;
	private Vector2 originalRes;
	
	void Awake() {
		scaler = GetComponent<CanvasScaler>();
		originalRes = scaler.referenceResolution;

        OptionsGUI.AddOnOptionsListener(this);
	}

	public void OnOptionsLoaded(OptionsGUI options) {
		// A 1920×1080 reference with a factor of 0.5 becomes 3840×2160.
		scaler.referenceResolution = originalRes / options.resolution;
	}

	public void OnOptionsChanged(OptionsGUI options) {
		OnOptionsLoaded(options);
	}
}
