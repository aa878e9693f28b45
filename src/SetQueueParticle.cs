/*
 * Sets the ParticleSystemRenderer material queue, adding the value to it in additive mode.
 */
using UnityEngine;

public class SetQueueParticle : SetQueue
{
	public override void ChangeQueue ()
	{
		ParticleSystemRenderer rend = GetComponent<ParticleSystemRenderer> ();
		Material mat = shared ? rend.sharedMaterial : rend.material;
		mat.renderQueue = additive ? mat.renderQueue + queue : queue;
	}
}
