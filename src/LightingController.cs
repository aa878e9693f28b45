/*
 * Strikes a lightning effect at the target, optionally from a random offset, and after
 * delayNextLightning chains to the next controller. Only controllers marked firstLightning start a
 * chain, after startDelay. An upward sphere cast from the target against the mask stops the player
 * and kills them half a second later. A static flag shared by all controllers allows only one
 * pending kill at a time. OnEnable raises minTime to at least the effect's deactivate delay and
 * keeps maxTime above it.
 */
using UnityEngine;

public class LightingController : MonoBehaviour {
	public bool randomStartPosition = true;
	public Transform[] targets;
	public float startDelay;
	public float minTime;
	public float maxTime;
	public Vector3 distance;
	public Vector3 randomPosition;
	public EffectSettings settings;
	public LayerMask mask;
	public LightingSound soundController;
	public RaySoundAnimator animatorSoundController;
	public LightingAnimator animatorController;
	public bool firstLightning;
	public Transform target;
	public LightingController nextLightning;
	public float delayNextLightning;
	
	private static bool playerHit;
	
	void OnEnable(){
		if(minTime < settings.DeactivateTimeDelay){
			minTime = settings.DeactivateTimeDelay;
		}
		if(maxTime <= minTime)
			maxTime = minTime + 0.1f;
		if(firstLightning)
			Invoke("StrikeLighting", startDelay);
	}
	
	void OnDisable(){
		CancelInvoke();
	}
	
	void StrikeLighting(){
		if(randomStartPosition){
			Vector3 randomOffset = Vector3.right*randomPosition.x*Random.Range(-1f,1f)+
						  Vector3.up*randomPosition.y*Random.Range(-1f,1f)+
						  Vector3.forward*randomPosition.z*Random.Range(-1f,1f);
			
			settings.transform.position = target.position+distance+randomOffset;
		}else{
			settings.transform.localPosition = Vector3.zero;
		}
		
		settings.Target = target.gameObject;
		
		// Turning the effect object off and on again restarts it, even if it is still running.
		settings.gameObject.SetActive(false);
		settings.gameObject.SetActive(true);
		
		Invoke("NextLightning", delayNextLightning);

		Ray ray = new Ray(target.position, Vector3.up);
		
		if(!playerHit && Physics.SphereCast(ray, 0.5f, 20f, mask)){
			playerHit = true;
			PlayerDot.instance.activate = false;
			Invoke("KillPlayer", 0.5f);
		}
		
		if(animatorController){
			animatorController.Play();
			animatorSoundController.UpdateVolume();
		}
		
		
		if(soundController) {
			soundController.PlaySound();
		}
	}
	
	void NextLightning() {
		nextLightning.StrikeLighting();
	}
	
	void KillPlayer(){
		playerHit = false;
		PlayerDot.instance.SendMessage("PlayerKilled", SendMessageOptions.DontRequireReceiver);
		PlayerDot.instance.activate = true;
	}
}
