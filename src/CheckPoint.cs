/*
 * Sets the respawn point when the player layer (9) enters, or, with byPlayer cleared, only when
 * the one assigned activator collider enters. The saved point is the player's current position or
 * this object's. With justOnce the component disables itself, so the enabled check ignores later
 * hits.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour {
	public bool justOnce;
	public bool atPlayerPosition;
	public Collider activator;
	public bool byPlayer = true;
	
	// Use this for initialization
	void Start () {}
	
	void OnTriggerEnter (Collider c){
		if (!enabled) {
			return;
		}

		if((byPlayer && c.gameObject.layer == 9) ||
			(!byPlayer && c.Equals(activator))){
			Respawn.initialPosition = atPlayerPosition ? PlayerDot.instance.transform.position : transform.position;
			if(justOnce)
				this.enabled = false;
		}
	}
	
	void OnDrawGizmos(){
		Color color = Color.blue;
		color.a = 0.5f;
		Gizmos.color = color;
		BoxCollider c = GetComponent<BoxCollider>();
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
		if(c){
			Gizmos.DrawCube(Vector3.zero+c.center, c.size);
		}else{
			Gizmos.DrawCube(Vector3.zero, Vector3.one);
		}
	}
}
