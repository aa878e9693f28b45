/*
 * Counts how long the treasure stays on screen within pixelDistance pixels of the light point.
 * While it is close, LightTreasure is sent every frame. Once illuminationTime is reached,
 * ShowTreasure is sent and the component disables itself. Moving out of range sends ShadowTreasure
 * and resets the count.
 */
using UnityEngine;

public class LightShaft : MonoBehaviour {
	public Transform lightPoint;
	public Transform treasure;
	public float illuminationTime;
	public float pixelDistance = 20f;

	private float currentIlluminationTime;

	void LateUpdate () {
		if(treasure){
			Vector3 lightScreenPos = Camera.main.WorldToScreenPoint(lightPoint.position);
			Vector3 treasureScreenPos = Camera.main.WorldToScreenPoint(treasure.position);
			
			float distance = (treasureScreenPos-lightScreenPos).magnitude;
			
			if(distance < pixelDistance){
				currentIlluminationTime += Time.deltaTime;
				if(currentIlluminationTime >= illuminationTime){
					treasure.SendMessage("ShowTreasure", SendMessageOptions.DontRequireReceiver);
					enabled = false;
				}
				else{
					treasure.SendMessage("LightTreasure", SendMessageOptions.DontRequireReceiver);
				}
			}else{
				treasure.SendMessage("ShadowTreasure", SendMessageOptions.DontRequireReceiver);
				currentIlluminationTime = 0f;
			}
		}
	}
}
