using UnityEngine;

/// <summary>
/// Plays and stops every particle system under it at once.
/// </summary>
public class ParticlePlayer : MonoBehaviour {

	private ParticleSystem[] particles;

	void Awake () {
		particles = GetComponentsInChildren<ParticleSystem>(true);
	}

	public void Play () {
		foreach(var p in particles)
			p.Play(false);
	}

	public void Stop () {
		foreach(var p in particles)
			p.Stop(false);
	}
}
