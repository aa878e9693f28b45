/*
 * Moves the camera rig toward this transform's position and rotation while the component is
 * enabled. The curve sets the speed from the share of the starting distance already covered.
 * OnEnable records the starting distance and angle difference. Once both fall to 0.1 or less the
 * move stops until the next enable.
 */
using UnityEngine;

public class Follower : MonoBehaviour, IRespawn {
	public float rotSpeed = 5f;
	public float movSpeed = 5f;
	public AnimationCurve curve;
	public bool resetOnDeath;
	public float setFolowDelay;
	public bool hasQueue;
	
	private bool llego;
	private float baseDistance;
	private float baseRotation;

	private Transform cameraContainer;

	// Use this for initialization
	void Awake () {
		cameraContainer = Camera.main.transform.parent;
		Respawn.AddToRespawnList(this, 10);
	}
	
	// Update is called once per frame
	void Update () {
		if(!llego){
			float rate, speed;
			Vector3 distance = cameraContainer.position-transform.position;
			
			float distanceM = distance.magnitude;
			float rotationM = (cameraContainer.eulerAngles-transform.eulerAngles).magnitude;
			
			if(distanceM <= 0.1f && rotationM <= 0.1f)
				llego = true;
			else
			{
				if(distanceM > 0.1f)
				{
					// The rate runs from 0 at the start toward 1 on arrival. For example, 10 units
					// away at the start and 4 now gives 0.6, which is the value fed to the curve.
					rate = 1f-(distanceM/baseDistance);
					speed = curve.Evaluate(rate) * movSpeed;
					cameraContainer.position = Vector3.MoveTowards(cameraContainer.position,
									transform.position, speed*Time.deltaTime);
				}
				if(rotationM > 0.1f)
				{
                    rate = 1f - (rotationM / baseRotation);
					speed = curve.Evaluate(rate) * rotSpeed;
					cameraContainer.rotation = Quaternion.RotateTowards(cameraContainer.rotation,
									transform.rotation, speed*Time.deltaTime);
				}
			}
		}
	}

	void OnEnable(){
		SetFollow();
	}
	
	void SetFollow(){
		llego = false;
		baseDistance = (cameraContainer.position-transform.position).magnitude;
		baseRotation = (cameraContainer.eulerAngles-transform.eulerAngles).magnitude;
	}
	
	public void ReInit(){
		if (resetOnDeath && gameObject.activeSelf) {
			cameraContainer.position = transform.position;
		}
	}
}
