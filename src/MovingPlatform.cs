/*
 * Moves a platform through the targets array in order at a fixed speed, pausing stopTime at each
 * point. Awake places it at targets[startAt] and aims at the next point. FixedUpdate counts down
 * the pause, steps toward the current target, and snaps onto it when within one step. After the
 * last target it wraps to the first; a non-looping platform then disables itself and plays
 * CloseSoundClip. OnActivatorEnter toggles movement, and ReInit returns a non-looping, respawnable
 * platform to its start point, disabled.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour, IActivable, IRespawn
{
	public Transform[] targets;
	public float speed = 5;
	public float stopTime = 0;
	public bool loop = true;
	public int startAt = 0;
	public bool gizmos = true;
	public bool respawn = false;
	public AudioClip OpenSoundClip;
	public AudioClip CloseSoundClip;

	float currentDelay = 0;
	int currentTarget;

    AudioSource source;

	void Awake()
	{
		// An out-of-range startAt leaves the platform disabled where it stands.
		if(startAt < targets.Length)
		{
			PlaceAt(targets [startAt].position);
		}else
		{
			enabled = false;
		}

        source = GetComponent<AudioSource>();


		currentTarget = startAt + 1;
		currentDelay = stopTime;

		// Starting on the last target wraps to the first; a non-looping platform also waits there
		// disabled, as after reaching its last target.
		if(currentTarget >= targets.Length)
		{
			currentTarget = 0;
			if(!loop)
				enabled = false;
		}

		Respawn.AddToRespawnList(this,0);
	}

	void FixedUpdate()
	{
		currentDelay -= Time.deltaTime;
		if(currentDelay > 0)
			return;

		// Snapping when closer than one step avoids overshooting; e.g. speed 5 with a 0.02 s step
		// moves 0.1, so a target 0.08 away is reached this step.
		float movement = speed*Time.deltaTime;		
		Vector3 targetPos = targets[currentTarget].position;

		float distanceToTarget = (transform.position - targetPos).magnitude;

		if(distanceToTarget < movement)
		{
			currentTarget ++;

			if(currentTarget>=targets.Length)
			{
				currentTarget = 0;
				
				if(!loop)
				{
					enabled = false;
                    if (source)
                    {
                        source.PlayOneShot(CloseSoundClip);
                    }
				}
			}

			currentDelay = stopTime;
			// targetPos was read before the index advanced, so the platform lands on the point it
			// just reached.
			PlaceAt(targetPos);
			return;
		} 
		
		transform.position = Vector3.MoveTowards(transform.position,targetPos,movement);
	}

	void PlaceAt(Vector3 pos)
	{
		transform.position = pos;		
	}

	void OnDrawGizmos()
	{
		if(!gizmos || targets.Length == 0)return;

		foreach (Transform t in targets) {
			Gizmos.DrawSphere (t.position,0.5f);
		}
	}

	#region IActivable implementation

	public void OnActivatorEnter ()
	{
		// Toggling means a second activation pauses the platform; the open sound plays either way.
		enabled = !enabled;

        if (source)
        {
            source.PlayOneShot(OpenSoundClip);
        }
	}

    public void MoveToStartPoint()
    {
        PlaceAt(targets[startAt].position);
    }

    public void OnActivatorRestart()
	{
	}

	#endregion


    public void ReInit()
    {
        // Looping or non-respawning platforms keep their state across a respawn.
        if (!respawn || loop)
            return;
        if (startAt < targets.Length)
        {
            PlaceAt(targets[startAt].position);
        }

        currentTarget = startAt + 1;
        if (currentTarget >= targets.Length)
            currentTarget = 0;
        currentDelay = stopTime;

        enabled = false;
    }
}
