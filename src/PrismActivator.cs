/*
 * Checks two prisms every frame and toggles each eye's animation when its prism starts or stops
 * reflecting. Once both prisms have reflected together for activateTime seconds, it calls OnEnd on
 * every INotify component on this object and disables itself.
 */
using UnityEngine;

public class PrismActivator : MonoBehaviour {
	public PrismController leftPrism, rightPrism;
	public AnimableObject leftEye, rightEye;
	public float activateTime = 1f;

	private INotify[] listContainer;
	private float currentTime;
	private bool leftActivated, rightActivated;

	private void Awake(){
		listContainer = GetComponents<INotify>();
	}

	private void Update(){
		bool left = leftPrism.reflecting;
		if(left && !leftActivated){
			leftActivated = true;
			leftEye.OnActivatorEnter();
		}else
		if(!left && leftActivated){
			leftActivated = false;
			leftEye.OnActivatorEnter();
		}
		bool right = rightPrism.reflecting;
		if(right && !rightActivated){
			rightActivated = true;
			rightEye.OnActivatorEnter();
		}else
		if(!right && rightActivated){
			rightActivated = false;
			rightEye.OnActivatorEnter();
		}
		if(left && right){
			currentTime += Time.deltaTime;
			if(currentTime >= activateTime){
				foreach(var item in listContainer){
					item.OnEnd();
				}
				enabled = false;
			}
		}else{
			// If either reflection breaks, the countdown starts again from zero.
			currentTime = 0f;
		}
	}


}
