/*
 * Sets the SpriteRenderer material queue, adding the value to it in additive mode.
 */
using UnityEngine;

public class SetQueueSprite : SetQueue
{
	
	public override void ChangeQueue ()
	{
		SpriteRenderer rend = GetComponent<SpriteRenderer> ();
		Material mat = shared ? rend.sharedMaterial : rend.material;
		mat.renderQueue = additive ? mat.renderQueue + queue : queue;
	}
}
