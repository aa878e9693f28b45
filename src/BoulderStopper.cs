/*
 * When a layer 13 body enters the trigger, the stopper deactivates itself through Invoke and
 * scales that body's velocity by velocityMultiplier. Respawn reactivates it when respawnable is
 * set.
 */
using UnityEngine;

public class BoulderStopper : MonoBehaviour, IRespawn
{
	public float		velocityMultiplier;
	public bool 		respawnable = true;
	Rigidbody 			stoppableObject;

	void Awake()
	{
		if (respawnable)
			Respawn.AddToRespawnList(this, 0);
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.layer == 13)
		{
			stoppableObject = c.GetComponent<Rigidbody>();
			Invoke("Disable", 0);
		}
	}

	void Disable()
	{
		gameObject.SetActive(false);
		if (stoppableObject)
			stoppableObject.velocity *= velocityMultiplier;
	}

	#region IRespawn

	public void ReInit()
	{
		gameObject.SetActive(true);
	}
	#endregion
}
