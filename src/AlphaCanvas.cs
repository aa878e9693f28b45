/*
 * Fades an Image's alpha between minAlpha and maxAlpha on a 0–255 scale, flipping direction each
 * time an activator enters and disabling itself once a bound is reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaCanvas : MonoBehaviour, IActivable {

	public float alphaChangeTime = 1f;

	[Range(0f,255f)]
	public float minAlpha;

	[Range(0f,255f)]
	public float maxAlpha = 1f;

	public bool increaseAlpha;

	float currentAlpha;
	float increaseSign;
	Image image;

	float lastTime;

	void Awake () {
		if (increaseAlpha) {
			// The sign starts opposite to the wanted fade, so the first Update pushes past the
			// start bound, clamps and disables until OnActivatorEnter flips it.
			increaseSign = -1f;
			currentAlpha = minAlpha;
		}
		else {
			increaseSign = 1f;
			currentAlpha = maxAlpha;
		}
		image = GetComponent<Image> ();
	}

	void Update () {
		float time = Time.time;
		// For example, with alphaChangeTime 1, a 0.5 s gap moves alpha 127.5 units.
		currentAlpha += increaseSign * (time - lastTime) * 255f / alphaChangeTime;
		lastTime = time;
		if (currentAlpha > maxAlpha) {
			currentAlpha = maxAlpha;
			enabled = false;
		}
		else if (currentAlpha < minAlpha) {
			currentAlpha = minAlpha;
			enabled = false;
		}

		Color color = image.color;
		color.a = currentAlpha / 255f;
		image.color = color;
	}

	public void OnActivatorEnter () {
		enabled = true;
		increaseSign *= -1f;
		lastTime = Time.time;
	}

	public void OnActivatorRestart () { }
}
