/*
 * Flies the camera container through the transition points and then to this transform over the
 * time span of the curve. When that time is up it reactivates the player and disables itself.
 * OnEnable sets the move and turn speeds so that the curve's average key value, times those
 * speeds, covers the whole path length and angle in that time.
 */
using UnityEngine;

public class FollowerTime : MonoBehaviour {
	public AnimationCurve curve;
	public Transform cameraContainer;
	public Transform[] transitionPoints;
	
	private float baseDistance;
	private float rotSpeed;
	private float baseRotation;
	private float moveSpeed;
	
	private float baseTime;
	private float baseSpeed;
	
	private float currentTime;
	private int currentIndex;
	private Vector3 currentPosition;
	// Update is called once per frame
	void Update () {
		if(currentTime >= baseTime){
			PlayerDot.instance.activate = true;
			enabled = false;
		}else{
			if(currentIndex < transitionPoints.Length){
				if((cameraContainer.position-transitionPoints[currentIndex].position).magnitude <= 0.1f){
					currentIndex++;
					currentPosition = currentIndex < transitionPoints.Length ? transitionPoints[currentIndex].position : transform.position;
				}
			}
					
			float speed = curve.Evaluate(currentTime);
			cameraContainer.position = Vector3.MoveTowards(cameraContainer.position,
							currentPosition, speed*moveSpeed* Time.deltaTime);
	
			speed = curve.Evaluate(currentTime);
			cameraContainer.rotation = Quaternion.RotateTowards(cameraContainer.rotation,
							transform.rotation, speed*rotSpeed * Time.deltaTime);
		}
		
		currentTime += Time.deltaTime;
	}
	
	void OnEnable(){
		currentIndex = 0;
		currentTime = 0f;
		
		baseDistance = (cameraContainer.position-transitionPoints[0].position).magnitude;
		for(int i = 0; i < transitionPoints.Length-1; i++){
			baseDistance += (transitionPoints[i].position-transitionPoints[i+1].position).magnitude;
		}
		baseRotation = Quaternion.Angle(cameraContainer.rotation,transform.rotation);
		
		baseTime = curve.keys[curve.length-1].time;
		
		baseSpeed = 0f;
		foreach(Keyframe key in curve.keys){
			baseSpeed += key.value;
		}
		baseSpeed /= curve.keys.Length;
		
		currentPosition = transitionPoints[0].position;
		
		// Example: a 30 unit path, a curve ending at 3 seconds and key values averaging 1 give 10
		// units per second, which the curve value scales each frame.
		moveSpeed = baseDistance/baseTime/baseSpeed;
		rotSpeed = baseRotation/baseTime/baseSpeed;
	}
}
