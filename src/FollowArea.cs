/*
 * Makes the camera rig (the main camera's parent) track the player while the player is inside this
 * trigger box, if cameraFollow is set. The component starts disabled, and the trigger turns it on
 * and off. On enable it records the gap between the rig and the spot it should reach. Each late
 * update then shrinks that gap by up to speed units, so the rig eases into place rather than
 * jumping.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
public class FollowArea : MonoBehaviour, IRespawn {
	public bool cameraFollow;
	public bool savePlayerPosition;
	public bool followPlatformRotation;
    public bool lerp;
	public Vector3 offset = new Vector3(0f, 5f, -10f);
	public float speed = 10f;
	
	private Transform cam;
	private Vector3 gap;
	private Vector3 lastOffset;

	// Use this for initialization
	void Awake () {
		cam = Camera.main.transform.parent;
		Respawn.AddToRespawnList(this, 0);
		
		enabled = false;
		lastOffset = offset;
	}
	
	void OnEnable(){
		gap = (PlayerDot.instance.transform.position +
			cam.TransformDirection(offset)) - cam.position;
	}

    void Update() {
        // With lerp set, the gap is measured again every frame, so the ease restarts each frame.
        if (lerp || (enabled && lastOffset != offset)) {
            gap = (PlayerDot.instance.transform.position +
                cam.TransformDirection(offset)) - cam.position;

            lastOffset = offset;
        }
	}
	
	// Update is called once per frame
	void LateUpdate () {
		Platform platform = PlayerDot.instance.platform;
		
		if(followPlatformRotation && platform){
			cam.rotation = Quaternion.RotateTowards(cam.rotation,
				Quaternion.LookRotation(platform.transform.forward, Vector3.up),
				Time.deltaTime * speed);
		}
		
		// Example: a 4 unit gap at speed 10 closes in 0.4 seconds. After that the rig sits exactly
		// at the player's position plus the offset.
		gap = Vector3.MoveTowards(gap, Vector3.zero, Time.deltaTime * speed);
		cam.position = (PlayerDot.instance.transform.position +
			cam.TransformDirection(offset)) - gap;
	}
	
	public void ReInit(){
		if(!enabled)
			return;
		
		cam.position = PlayerDot.instance.transform.position + offset;
	}
	
	void OnTriggerEnter(Collider c){
		if(c.gameObject.layer == 9){ 
			if(cameraFollow)
				enabled = true;
				
			if(savePlayerPosition)
				Respawn.initialPosition = PlayerDot.instance.transform.position;
		}
	}
	
	void OnTriggerExit(Collider c){
		if(c.gameObject.layer == 9 && cameraFollow){
			enabled = false;
		}
	}
}
