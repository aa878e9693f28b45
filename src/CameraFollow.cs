/*
 * Eases the follower transform toward this object's position plus the offset turned into the
 * follower's space, closing up to speed units of gap per second. Registering for respawn lets
 * ReInit snap the follower to this position plus the offset.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour, IRespawn {
	public Transform follower;
	public Vector3 offset = new Vector3(0f, 5f, -10f);
	public float speed = 10f;
	
	// Use this for initialization
	void Awake () {
		Respawn.AddToRespawnList(this, 0);
	}
	
	// Update is called once per frame
	void LateUpdate () {
		Vector3 remainingGap = Vector3.MoveTowards((transform.position +
			follower.TransformDirection(offset)) - follower.position, Vector3.zero, Time.deltaTime * speed);
		follower.position = (transform.position + follower.TransformDirection(offset)) - remainingGap;
	}
	
	public void ReInit(){
		if(!enabled)
			return;
		
		follower.position = transform.position + offset;
	}
	
}
