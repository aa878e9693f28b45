/*
 * Fires once when an object on layer 13 enters the trigger: each listed rigidbody becomes
 * non-kinematic and solid and is pushed with the entrant's velocity plus force. ReInit undoes this
 * only when isRespawnable is set.
 */
using UnityEngine;

//Este script se le pone a trampas que tiran piedras o bolos, y hace que peten en un recinto.
public class PushOnCollide : MonoBehaviour, IRespawn{

	public bool activated;

	public float forceMultiplier = 100;
	public bool makeTrigger;
	public Rigidbody[] pushableObjects;
	public Vector3 force = Vector3.up;

	public bool isRespawnable;
	Collider col;
	bool initTriggerValue;

	void Awake () {
		col = GetComponent<Collider>();
		if(makeTrigger) {
			// Saved only when makeTrigger is set, since only then does a push change this
			// collider.
			initTriggerValue = col.isTrigger;
		}

		Respawn.AddToRespawnList(this, 0);
	}

	void PushObjects (Vector3 f) {
		activated = true;
		Vector3 pushForce = f * forceMultiplier;

		foreach(Rigidbody rig in pushableObjects) {
			rig.isKinematic = false;
			rig.AddForceAtPosition(pushForce, transform.position);
			rig.GetComponent<Collider>().isTrigger = false;
			if(!col.isTrigger && makeTrigger) {
				col.isTrigger = true;
			}
		}
	}

	void OnTriggerEnter (Collider c) {
		if(activated) {
			return;
		}
		if(c.gameObject.layer == 13) {
			Rigidbody rig = c.GetComponent<Rigidbody>();
			// For example, velocity (2,0,0) plus force (0,1,0) with forceMultiplier 100 gives a
			// push of (200,100,0).
			PushObjects((rig == null ? Vector3.zero : rig.velocity) + force);
		}
	}

	//Reinicia
	public void ReInit () {
		if(!isRespawnable)
			return;
		activated = false;
		foreach(Rigidbody rig in pushableObjects) {
			rig.isKinematic = true;
			rig.GetComponent<Collider>().isTrigger = true;
		}
		if(makeTrigger) {
			col.isTrigger = initTriggerValue;
		}
	}
} 
