/*
 * Once a layer 9 collider enters this trigger, shifts the listed transforms, the runtime object
 * holder and all live particles back by this object's horizontal position. It then deactivates its
 * game object, so it fires once.
 */
using UnityEngine;
using System.Collections;

public class FloatingOrigin : MonoBehaviour {

	public Transform[] moveObjects;

	void OnTriggerEnter (Collider c)
	{
		if(!enabled)
			return;
		if(c.gameObject.layer == 9){
			enabled = false;
			StartCoroutine(Move());
		}
	}

	IEnumerator Move(){
		// Resumes after the frame has rendered, so the shift lands between frames.
		yield return new WaitForEndOfFrame();
		Vector3 distance = transform.position;
		// Height is kept: a trigger at (500, 20, -30) shifts everything by (500, 0, -30).
		distance.y = 0;
		foreach(var o in moveObjects){
			o.position -= distance;
		}
		RuntimeObjectHolder.instance.position -= distance;
		ParticleSystem[] particles = FindObjectsOfType<ParticleSystem>();
		foreach(var p in particles)
		{
			var main = p.main;
			ParticleSystem.Particle[] emitterParticles = new ParticleSystem.Particle[main.maxParticles];
			int count = p.GetParticles(emitterParticles);
			for (int i = 0; i < count; i++)
			{
				emitterParticles [i].position -= distance;
			}
			p.SetParticles (emitterParticles, count);
		}
		gameObject.SetActive(false);
	}
}
