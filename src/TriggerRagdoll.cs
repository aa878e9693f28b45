/*
 * On a collision with a layer-9 object while a ragdoll instance exists, starts the ragdoll with
 * the fixed force vector, or else with the player's horizontal velocity scaled by velMultiplier.
 */
using UnityEngine;

public class TriggerRagdoll : MonoBehaviour
{
	public bool constantForce;
	public Vector3 force = Vector3.right * -5;
	public bool multiplyVelocity = true;
	public float velMultiplier = -5;
	
	void OnCollisionEnter(Collision c)
	{
		if (c.gameObject.layer == 9 && RagdollHelper.instance != null) 
		{
			if(constantForce) RagdollHelper.instance.StartRagdoll(force);
			else if(multiplyVelocity) RagdollHelper.instance.StartRagdoll(velMultiplier);
		}
	}
}
