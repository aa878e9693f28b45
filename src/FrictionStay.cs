/*
 * Keeps setting stayMat as the physics material of any layer 9 collider that stays in this
 * trigger.
 */
using UnityEngine;

public class FrictionStay : MonoBehaviour
{
	public PhysicMaterial stayMat;
	PhysicMaterial prevMat;

	void OnTriggerStay(Collider c)
	{		
		if (c.gameObject.layer == 9)
		{
			c.material = stayMat;
		}
	}
}
