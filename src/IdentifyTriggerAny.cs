/*
 * Reports any non-trigger collider, whatever its layer, and stores it in lastColl before notifying
 * the identifier.
 */
using UnityEngine;

public class IdentifyTriggerAny : IdentifyTrigger
{
	[HideInInspector]
	public Collider lastColl;

	void OnTriggerEnter(Collider c)
	{
		if (c.isTrigger)
			return;

		lastColl = c;
		identifier.Identify(this, true);
	}

	void OnTriggerExit(Collider c)
	{
		if (c.isTrigger)
			return;

		lastColl = c;
		identifier.Identify(this, false);
	}
}
