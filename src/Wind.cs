/*
 * Pushes every Rigidbody inside its trigger each physics step with the current force's direction.
 * It cycles through forces whose speed, lifetime and rate drive the particles and the sound.
 * Forces advance on forceDuration timers or when the player crosses between downArea and upArea.
 * When animateWind is set, layer 1 of the player's Animator fades in while the active force emits
 * and fades out otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class Wind : MonoBehaviour, ITriggerIdentifier, IActivable
{
	[System.Serializable]
	public class WindForce
	{
		public string name;
		public float speed, lifetime, rate, forceDuration;
		public Vector3 direction;
	}

	/// <summary>
	/// Shared by every Wind: the one the player last entered, or null after leaving. Its
	/// PlayerInside loops end once another wind takes over.
	/// </summary>
	static Wind currentWind;
	public float waitOnStart, animateSpeed = 3;
	public WindForce[] forces;
	public IdentifyTrigger downArea, upArea;
	public bool animateWind;
	public WindSoundcontroller soundController;
	bool waiting;
	int currentForce;
	ParticleSystem particles;
	List<Rigidbody> rigs;
	IdentifyTrigger lastArea;
	Animator anim;

	void Awake()
	{
		if (forces.Length == 0)
		{
			enabled = false;
			return;
		}
		// Starts at -1 so the first UpdateForce selects index 0.
		currentForce = -1;
		rigs = new List<Rigidbody>();
		particles = GetComponent<ParticleSystem>();
		if (downArea)
			downArea.AddTriggerIdentifier(this);
		if (upArea)
			upArea.AddTriggerIdentifier(this);

		// With a delay, the wind stays disabled until OnActivatorEnter runs StartEntry.
		if (waitOnStart > 0.01f)
			enabled = false;
		else
			UpdateForce();
	}

	void Start()
	{
		if (animateWind)
			anim = PlayerDot.instance.GetComponent<Animator>();
	}

	IEnumerator StartEntry()
	{
		if (waitOnStart > 0.01f)
		{
			yield return new WaitForSeconds(waitOnStart);
			enabled = true;
			UpdateForce();
		}
	}

	void FixedUpdate()
	{
		WindForce w = forces[currentForce];
		foreach (Rigidbody rig in rigs)
		{
			rig.AddForce(w.direction * Time.deltaTime);
		}
	}

	void OnTriggerEnter(Collider c)
	{
		Rigidbody rig = c.GetComponent<Rigidbody>();
		// The Contains check means a body touching with several colliders is pushed only once per
		// step.
		if (rig && !rigs.Contains(rig))
			rigs.Add(rig);
		if (animateWind && c.gameObject.layer == 9)
		{
			currentWind = this;
			StartCoroutine(PlayerInside());
		}
	}

	void OnTriggerExit(Collider c)
	{
		Rigidbody rig = c.GetComponent<Rigidbody>();
		if (rig && rigs.Contains(rig))
			rigs.Remove(rig);
		if (animateWind && c.gameObject.layer == 9)
			currentWind = null;
	}

	/// <summary>
	/// Advances to the next force, wrapping to 0 after the last one. A force with a forceDuration
	/// above zero schedules the next switch in place of any pending one; a duration of zero or
	/// less holds the current force.
	/// </summary>
	void UpdateForce()
	{
		currentForce ++;
		if (currentForce >= forces.Length)
			currentForce = 0;
		WindForce w = forces[currentForce];
		ParticleSystem.MainModule main = particles.main;
		main.startSpeed = new ParticleSystem.MinMaxCurve(w.speed);
		main.startLifetime = new ParticleSystem.MinMaxCurve(w.lifetime);
		if (w.rate > 0)
		{
			particles.Play();
			ParticleSystem.EmissionModule emist = particles.emission;
			emist.rateOverTime = new ParticleSystem.MinMaxCurve(w.rate);
			if (soundController)
				soundController.PlayWindSound();
		}
		else
		{
			particles.Stop();
			if (soundController)
				soundController.StopSound();
		}
		CancelInvoke("UpdateForce");
		if (w.forceDuration > 0)
			Invoke("UpdateForce", w.forceDuration);
	}

	IEnumerator PlayerInside()
	{
		float w = anim.GetLayerWeight(1);
		// With animateSpeed 3, the weight goes from 0 to 1 in about a third of a second.
		while (currentWind && currentWind.Equals(this))
		{
			WindForce force = forces[currentForce];
			if (force.rate > 0)
				w += Time.deltaTime * animateSpeed;
			else
				w -= Time.deltaTime * animateSpeed;
			w = Mathf.Clamp(w, 0, 1);
			anim.SetLayerWeight(1, w);
			yield return new WaitForEndOfFrame();
		}
		// After the player leaves, the weight keeps falling; if another wind becomes current, both
		// loops end.
		while (!currentWind)
		{
			w -= Time.deltaTime * animateSpeed;
			anim.SetLayerWeight(1, w);
			yield return new WaitForEndOfFrame();
		}
	}

	public void Identify(IdentifyTrigger c, bool enter)
	{
		// Entering the same area twice does nothing, so only switching areas moves the force on.
		// downArea restarts the cycle at force 0, while upArea moves to the next force.
		if (enter && !c.Equals(lastArea))
		{
			if (c.Equals(downArea))
				currentForce = -1;

			UpdateForce();
			lastArea = c;
		}  
	}

	public void OnActivatorEnter()
	{
		StartCoroutine(StartEntry());
	}

	public void OnActivatorRestart()
	{

	}
}
