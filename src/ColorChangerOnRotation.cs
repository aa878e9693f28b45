/*
 * Cross-fades the scene's ambient sky, equator and ground colors and the ambient intensity between
 * the presets in colors as the player rotates left or right, wrapping at either end. The component
 * stays disabled until StartChange. Update then advances a timer and writes RenderSettings only
 * every deltaLerpTime seconds until lerpTime is reached, after which it snaps to the target and
 * disables itself. Init applies a starting preset and registers once with LoadingScreen, so the
 * current preset is reapplied after each load.
 */
using UnityEngine;

public class ColorChangerOnRotation : MonoBehaviour, IRotable, ILoadingScreen {
    [System.Serializable]
    public class ColorsRotation {
		public Color sky;
		public Color equator;
		public Color ground;
        [Range(0, 1)]
        public float intensity;
    }

	public int startColor;
	public ColorsRotation[] colors;

	private int currentColor;
    private ColorsRotation color;
    private ColorsRotation prevColor;

    private float currentTime;
    private float currentDeltaTime;
    public float lerpTime = 1;
    public float deltaLerpTime = 0.05f;
    private float percentage;
    private bool listening;

	void Awake() {
		enabled = false;
	}

	/// <summary>
	/// Subtracting deltaLerpTime keeps the leftover time. With lerpTime 1 and deltaLerpTime 0.05, a
	/// step at currentTime 0.5 writes values halfway between prevColor and color.
	/// </summary>
	void Update() {
		currentDeltaTime += Time.deltaTime;
		currentTime += Time.deltaTime;

		if (currentDeltaTime >= deltaLerpTime) {
			currentDeltaTime -= deltaLerpTime;

			percentage = currentTime / lerpTime;
			if (currentTime >= lerpTime) {
				enabled = false;
				percentage = 1;
				SetColor(color);
			} else {
                RenderSettings.ambientSkyColor = ColorLerp(prevColor.sky, color.sky);
                RenderSettings.ambientEquatorColor = ColorLerp(prevColor.equator, color.equator);
                RenderSettings.ambientGroundColor = ColorLerp(prevColor.ground, color.ground);
                RenderSettings.ambientIntensity = Mathf.Lerp(prevColor.intensity, color.intensity, percentage);
			}
		}
	}

    private Color ColorLerp(Color from, Color to) {
        return Color.Lerp(from, to, percentage);
    }

	/// <summary>
	/// With four presets, index 3 wraps to 0, and RotateLeft wraps 0 to 3.
	/// </summary>
	public void RotateRight() {
		currentColor++;
		if (currentColor > colors.Length - 1) {
			currentColor = 0;
		}
		StartChange();
	}

	public void RotateLeft() {
		currentColor--;
		if (currentColor < 0) {
			currentColor = colors.Length - 1;
		}
		StartChange();
	}

	/// <summary>
	/// prevColor takes the last target rather than the blended value on screen, so a rotation in
	/// mid-fade starts from that target. Init must have set color before this runs.
	/// </summary>
	private void StartChange() {
		enabled = true;
		currentTime = currentDeltaTime = percentage = 0;
		prevColor = color;
		color = colors[currentColor];
	}

	public void SetColor() {
		SetColor(colors[startColor]);
	}

	private void SetColor(ColorsRotation c) {
		RenderSettings.ambientSkyColor = c.sky;
		RenderSettings.ambientEquatorColor = c.equator;
		RenderSettings.ambientGroundColor = c.ground;
		RenderSettings.ambientIntensity = c.intensity;
	}

	public void Init(int pos) {
		currentColor = pos;
		prevColor = color = colors[currentColor];

		SetColor(color);

		if (!listening) {
			listening = true;
			LoadingScreen.AddLoadingScreenListener(this);
		}
	}

	public void OnLoadStart() {}

	/// <summary>
	/// Reapplies the current preset instantly after a scene load. listening is already true here,
	/// so Init does not register a second time.
	/// </summary>
	public void OnLoadEnd() {
		Init(currentColor);
	}
}
