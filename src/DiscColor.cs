/*
 * Fades one of the renderer's materials toward a right or wrong color each time it is toggled, and
 * drives the shader's "_AOIntensity" value from the blended color's alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiscColor : MonoBehaviour {
	public int matID = 1;
	public float changeTime = 0.75f;
	public Color right, wrong;
	public Color targetColor;

	private int hashAO;
	private Material mat;
	private bool correct;

	private void Awake(){
		mat = GetComponent<Renderer>().materials[matID];
		hashAO = Shader.PropertyToID("_AOIntensity");
	}

	private IEnumerator ChangeColor(){
		float currentTime = 0f;
		var currentColor = mat.color;
		while(currentTime < changeTime){
			// Each frame lerps from the previous frame's result rather than the starting color, so
			// the fade eases out instead of moving linearly.
			currentColor = Color.Lerp(currentColor, targetColor, currentTime / changeTime);
			mat.color = currentColor;
			mat.SetFloat(hashAO, currentColor.a);
			yield return null;
			currentTime += Time.deltaTime;
		}
	}

	public void ToggleColor(){
		correct = !correct;
		targetColor = correct?right:wrong;
		StartCoroutine(ChangeColor());
	}
}
