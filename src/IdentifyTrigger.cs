/*
 * Forwards entry and exit of layer 9 colliders to the ITriggerIdentifier set by
 * AddTriggerIdentifier, passing itself so one identifier can tell several triggers apart.
 */
using UnityEngine;

public class IdentifyTrigger : MonoBehaviour
{
	protected ITriggerIdentifier identifier;

	public void AddTriggerIdentifier(ITriggerIdentifier i)
	{
		identifier = i;
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.layer == 9)
		{
			identifier.Identify(this, true);
		}
	}

	void OnTriggerExit(Collider c)
	{
		if (c.gameObject.layer == 9)
		{
			identifier.Identify(this, false);
		}
	}
}
