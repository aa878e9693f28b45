/*
 * Moves this object at a fixed velocity each physics step, optionally scaled by how far the
 * Camera3D position sits off centre on x. The static stop flag halts every instance. It is raised
 * while waiting for the loading screen and cleared in OnLoadEnd.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour, IRespawn, IActivable, ILoadingScreen {

	public static bool stop;

	public Vector3 velocity;
	public float minMultiplier = .5f;
	public float maxMultiplier = 2f;
	public bool accelerate;

	public float pushZone = .33333334f;
	public bool waitForLoadingScreen;

	private Vector3 currentVel;
	private Camera3D controller;

	void Awake(){
		Respawn.AddToRespawnList(this,0);
		if(accelerate)
			controller = Camera.main.GetComponent<Camera3D>();
		if(waitForLoadingScreen && LoadingScreen.instance){
			stop = true;
			LoadingScreen.AddLoadingScreenListener(this);
		}
		else
			stop = false;
	}

	void FixedUpdate ()
	{
		if(stop)
			return;
		currentVel = velocity;
		float time = Time.deltaTime;
		if(accelerate){
			float distanceFromCenter = controller.position.x;
			if(Mathf.Abs(distanceFromCenter) > pushZone){
				// Outside pushZone the step scales by the offset over 2/3, then by maxMultiplier
				// on the right or minMultiplier on the left. With defaults, x = 1 gives 1.5 × 2 =
				// 3 times the speed and x = -0.5 gives 0.75 × 0.5.
				time *= Mathf.Abs(distanceFromCenter) / (2f/3f);
				if(distanceFromCenter > 0f){
					time *= maxMultiplier;
				}
				else{
					time *= minMultiplier;
				}
			}
		}
		currentVel *= time;
		transform.position += currentVel;
	}

	public void ReInit()
	{
		Vector3 target = transform.position;
		// Only axes the object moves along are reset to the respawn position; the others keep
		// their current value.
		if(Mathf.Abs(velocity.x) > .1f){
			target.x = Respawn.initialPosition.x;
		}
		if(Mathf.Abs(velocity.y) > .1f){
			target.y = Respawn.initialPosition.y;
		}
		if(Mathf.Abs(velocity.z) > .1f){
			target.z = Respawn.initialPosition.z;
		}
		transform.position = target;
	}

	public void OnActivatorEnter(){
		enabled = !enabled;
	}

	public void OnLoadEnd ()
	{
		stop = false;
	}

	public void OnActivatorRestart(){}

	public void OnLoadStart (){}
}
