/*
 * Flies a meteor from its spawn point to a target at constant speed. On arrival it stops the trail
 * particles and fires an explosion. Awake validates the setup and registers for respawn.
 * OnActivatorEnter launches the meteor, Update moves it and detects arrival, and ReInit returns it
 * to the start.
 */
using UnityEngine;

public class MeteorController : MonoBehaviour, IActivable, IRespawn {

    [Tooltip("Meteor = 0, Smoke = 1, Explosion = 2")]
	public ParticleSystem[] particles;
	public GameObject Halo;
	public Transform target;

	public bool homing;
	public float speed;

    public bool shakeCamera;
    public float shakeIntensity = 0.1f;
    public float shakeDuration = 0.1f;

	private Rigidbody rig;
	private Vector3 dir;
	private Vector3 startPosition;
	private float distance;
	private float startDistance;

	MeteorActivation mActivation;

    private ParticleSystem[] explosions;

	void Awake () {
		startPosition = transform.position;
		rig = GetComponent<Rigidbody>();
		// distance is the distance still to travel. A non-homing meteor fixes its direction here,
		// while a homing one recomputes it every frame.
		var toTarget = target.position - transform.position;
		distance = startDistance = toTarget.magnitude;
		if(!homing) {
			dir = toTarget.normalized;
		}
		if(distance <= 10) {
			Debug.LogError("Target too close!");
			enabled = false;
		}
		if(!target.GetComponent<Collider>()) {
			Debug.LogError("Target collider missing!");
			enabled = false;
		} else if(!rig) {
			Debug.LogError("Rigidbody missing!");
			enabled = false;
		} else if(!transform.GetComponent<Collider>()) {
			Debug.LogError("Collider missing!");
			enabled = false;
		}
		Respawn.AddToRespawnList(this);

		mActivation = GetComponent<MeteorActivation>();

        // The explosion systems are particles[2] and its children. With fewer than three particle
        // systems the set is empty and no explosion plays.
        explosions = particles.Length <= 2 ? new ParticleSystem[0] : particles[2].GetComponentsInChildren<ParticleSystem>();
	}

	void Update () {
		if(homing) {
			var toTarget = target.position - transform.position;

			dir = toTarget.normalized;
			distance = toTarget.magnitude;
		}

		var movement = speed*Time.deltaTime;
		// Arrival is reached when the remaining distance runs out, not by a collision. Example: at
		// distance 12 and speed 30, about 0.4 seconds of frames pass before the snap to the
		// target.
		distance -= movement;
		if(distance <= 0) {
			transform.position = target.position;
			enabled = false;
			particles[0].Stop(false);
			particles[1].Stop(false);

			if(particles.Length > 2) {
				// The explosion faces back along the direction of travel and is pushed 1.55 along
				// its own up. The push adds up across impacts, so ReInit zeroes its local
				// position.
				particles[2].transform.up = -dir;
				particles[2].transform.Translate(0, 1.55f, 0);
			}

            foreach (var p in explosions) {
                // Simulating to time 0 with restart set clears any previous burst before replaying
                // it.
                p.Simulate(0, false, true);
                var e = p.emission;
                e.enabled = true;
                p.Play(false);
            }

			Halo.SetActive(false);

            if(shakeCamera) {
                CameraShake.Shake(shakeDuration, shakeIntensity);
            }
            
            if(mActivation != null && mActivation.SoundController != null) {
                mActivation.SoundController.PlayCollisionSound();
            }
		} else {
			transform.position = transform.position + dir*movement;
		}
	}

	#region IActivable implementation
	
	public void OnActivatorEnter ()
	{
		enabled = true;
		particles[0].Simulate(0, false, true);
		particles[1].Simulate(0, false, true);
		var emission = particles[0].emission;
        emission.enabled = true;
        emission = particles[1].emission;
        emission.enabled = true;
		particles[0].Play(false);
		particles[1].Play(false);
		Halo.SetActive(true);
	}

	public void OnActivatorRestart ()
	{
	}
	
	#endregion

	#region IRespawn implementation
	
	/// <summary>
	/// Returns the meteor to its spawn point with the full distance restored and everything
	/// stopped, ready for OnActivatorEnter again.
	/// </summary>
	public void ReInit ()
	{
		transform.position = startPosition;
		distance = startDistance;
		enabled = false;
		particles[0].Stop(false);
		particles[1].Stop(false);
        foreach (var p in explosions) {
            p.Stop(false);
        }
		if(particles.Length > 2) particles[2].transform.localPosition = Vector3.zero;
		Halo.SetActive(false);
	}

	#endregion
}
