/*
 * Steers the boat toward the point under the screen centre, worked out in the local space of the
 * main camera's parent so the boat keeps its place as that rig moves. Trigger contacts cost life,
 * detach a random part and start a blinking immune period. At zero life, or in a whirlpool, the
 * boat dies and raises CameraMovement.stop; after 4.5 s it tells PlayerDot it was killed. ReInit
 * restores this state on respawn.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PlayerBoat : MonoBehaviour, IRespawn, IActivable, ILoadingScreen, IOptions {

	[HideInInspector]
	public int idle = Animator.StringToHash("Idle");
	[HideInInspector]
	public int crash = Animator.StringToHash("Crash");
	[HideInInspector]
	public int sinkCrash = Animator.StringToHash("Crash Sink");
	[HideInInspector]
	public int sinkTwist = Animator.StringToHash("Twist sink");
	public LayerMask mask;
	public float speed;
	public float inmuneTime;
	public int boatLife = 2;
	public Renderer[] boatModels;
	public Detach[] boatParts;
	public Animator anim;
	public Vector3 offset;
	public float delayStopSound = 3;

	public bool setY = true;
	public bool inmune;

	private BoatSound soundManager;
	private Vector3 lastPosition;
	private Vector3 currentPosition;
	private int currentLife;
	private float deltaBlink;
	private float currentDelta;
	private bool blinking;
	/// <summary>
	/// A negative value means no immune period is running, which lets the first hit register.
	/// </summary>
	private float blinkTime = -1;
	private BoatSpinning spin;
	private Transform cam;
	/// <summary>
	/// Recomputed with the options resolution factor once options load or change.
	/// </summary>
	private Vector3 screenCenter = new Vector3(Screen.width * .5f, Screen.height * .5f);
	private bool playingDeathAnimation;
	private bool waitingForLoadingScreen = true;

	private float lastZPos;
	private float timeToPause;

	private List<Collider> currentHits = new List<Collider>();

	void Awake () {
		soundManager = GetComponent<BoatSound>();
		spin = GetComponent<BoatSpinning>();
		currentLife = boatLife;
		Respawn.AddToRespawnList(this,0);
		cam = Camera.main.transform.parent;
		lastPosition = cam.InverseTransformPoint(transform.position);
		// Sets each hidden phase of a blink to 1/60 of the immune time.
		deltaBlink = inmuneTime/60f;
		timeToPause = 0;
		if(LoadingScreen.instance)
			LoadingScreen.AddLoadingScreenListener(this);
		else
			waitingForLoadingScreen = false;
		OptionsGUI.AddOnOptionsListener(this);
	}
	
	void LateUpdate(){
		if(playingDeathAnimation || waitingForLoadingScreen)
			return;
		Ray ray = Camera.main.ScreenPointToRay(screenCenter);
		// If nothing is hit, the previous target point is kept.
		RaycastHit[] hitPoints = Physics.RaycastAll(ray, Mathf.Infinity, mask);
		if(hitPoints.Length > 0){
			currentPosition = cam.InverseTransformPoint(hitPoints[0].point);
		}

		// The step is capped at speed × deltaTime in rig-local units, so speed 5 at 0.02 s moves
		// at most 0.1.
		Vector3 pos = cam.TransformPoint(Vector3.MoveTowards(lastPosition, currentPosition + offset, Time.deltaTime * speed));
		if(!setY){
			pos.y = transform.position.y;
		}

		transform.position = pos;
		// Read back after the y override, so the next frame starts from where the boat actually
		// is.
		lastPosition = cam.InverseTransformPoint(transform.position);

		float distance = Mathf.Abs(transform.position.z - lastZPos);
		// Each 10 units of z travel restarts the navigation sound. After delayStopSound seconds
		// without that much travel, the sound is stopped.
		if(distance > 10f){
			timeToPause = 0;
			lastZPos = transform.position.z;
			if(navigationSound)
				navigationSound.PlayNavigationSound();
		}
		else{
			timeToPause += Time.deltaTime;
			if(timeToPause >= delayStopSound && navigationSound){
				navigationSound.StopNavigationSound();
			}
		}

		// A collider still overlapping when immunity ends hits the boat again.
		if(blinkTime <= 0 && currentHits.Count > 0){
			BoatHit();
		}
	}

	public BoatNavigationSound navigationSound;

	void Update(){
		if(blinkTime > 0){
			blinkTime -= Time.deltaTime;
			if(blinkTime <= 0){
				// When immunity ends, every renderer is re-enabled and the animation returns to
				// idle unless the boat is dying.
				if(!playingDeathAnimation)
					anim.CrossFade(idle,0.1f);
				foreach(var b in boatModels)
					b.enabled = true;
				blinking = false;
				currentDelta = 0;
			}
			else{
				currentDelta -= Time.deltaTime;
				if(currentDelta <= 0){
					if(blinking)
						currentDelta = deltaBlink * ((blinkTime>.5f)?2:(blinkTime > .25f)?3f:4f);
					else
						currentDelta = deltaBlink;
					foreach(var b in boatModels)
						b.enabled = !b.enabled;
					blinking = !blinking;
				}
			}
		}
	}

	void OnTriggerEnter (Collider c)
	{
		if(inmune)
			return;
		if(playingDeathAnimation || waitingForLoadingScreen)
			return;
		// Layer 9 contact re-enables this component and clears PlayerDot's activate flag; layers
		// 10 and 14 are ignored.
		if(c.gameObject.layer == 9){
			enabled = true;
			PlayerDot.instance.activate = false;
		}
		else if(c.gameObject.layer != 10 && c.gameObject.layer != 14){
			if(c.gameObject.layer == 16){
				// A whirlpool kills the boat without the collision death sound and hands it to the
				// spinning component.
				BoatDeath(false);
				spin.StartSpinning(c.GetComponent<Whirlpool>());
			}
			else{
				// Colliders are listed without duplicates so LateUpdate can repeat hits while they
				// overlap.
				if(!currentHits.Contains(c))
					currentHits.Add(c);
				if(blinkTime < 0){
					BoatHit();
				}
			}
		}
	}

	void OnTriggerExit (Collider c)
	{
		if(currentHits.Contains(c))
			currentHits.Remove(c);
	}

	void BoatHit(){
		currentLife--;
		DetachPart();
		// With boatLife 2, the first hit leaves 1 life and starts immunity; the second sinks the
		// boat.
		if(currentLife <= 0){
			BoatDeath();
			anim.Play(sinkCrash);
		}
		else{
			soundManager.PlayCollisionSound();
			anim.CrossFade(crash,0.1f);
			blinkTime = inmuneTime;
			deltaBlink = inmuneTime/60f;
			currentDelta = deltaBlink;
		}
		BoatAnimationController controller;
		// Every collider still touching plays its own hit animation if it has one.
		foreach(var c in currentHits)
		{
			controller = c.GetComponent<BoatAnimationController>();
			if(controller){
				controller.Animate();
			}
		}
	}

	void BoatDeath (bool sound = true)
	{
		CameraMovement.stop = true;
		// This flag stops steering and further hits until ReInit clears it.
		playingDeathAnimation = true;
		Invoke("BoatDestroyed",4.5f);
		if(sound)
			soundManager.PlayCollisionDeathSound();
	}

	void BoatDestroyed ()
	{
		PlayerDot.instance.SendMessage("PlayerKilled", SendMessageOptions.DontRequireReceiver);
	}

	void DetachPart(){
		// Once every part is detached a hit has none left to lose.
		if(!System.Array.Exists(boatParts, p => !p.detached))
			return;
		// The guard above leaves at least one attached part, so this retry loop ends.
		int rand = Random.Range(0,boatParts.Length);
		Detach target = boatParts[rand];
		while(target.detached){
			rand = Random.Range(0,boatParts.Length);
			target = boatParts[rand];
		}
		target.DetachFromParent();
	}

	public void ReInit ()
	{
		CameraMovement.stop = false;
		if(spin)
			spin.StopSpinning();
		if(anim)
			anim.Play(idle);
		Vector3 target = Respawn.initialPosition;
		target.y = 0;
		transform.position = target;
		// Faces the boat upright along the camera rig's right axis.
		transform.rotation = Quaternion.LookRotation(Camera.main.transform.parent.right,Vector3.up);
		transform.localScale = Vector3.one;
		lastPosition = cam.InverseTransformPoint(transform.position);
		playingDeathAnimation = false;
		currentLife = boatLife;
		currentHits.Clear();
	}

	public void OnActivatorEnter(){
		enabled = !enabled;
		// Each activation also resets life to 10.
		currentLife = 10;
	}

	public void OnLoadEnd ()
	{
		waitingForLoadingScreen = false;
	}

	public void OnActivatorRestart(){}

	public void OnLoadStart (){}

	public void OnOptionsLoaded (OptionsGUI options)
	{
		screenCenter = new Vector3(Screen.width * .5f * options.resolution, Screen.height * .5f * options.resolution);
	}

	public void OnOptionsChanged (OptionsGUI options)
	{
		OnOptionsLoaded(options);
	}
}
