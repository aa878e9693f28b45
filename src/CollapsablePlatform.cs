/*
 * Holds a platform's parent Rigidbody kinematic until a trigger collapses it, then releases it
 * with a push, optionally spins the parent each physics step, and plays a sound after a short
 * delay. Entries on layer 9 collapse it at once, or only once activationCount entries have counted
 * down. A different body on layer 10 collapses it, chains into that body's own
 * CollapsablePlatform, and, when partsHolder is set, breaks the parts off as loose physics pieces.
 * ReInit undoes all of this and cancels anything still scheduled.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CollapsablePlatform : MonoBehaviour, IRespawn
{

	public Vector3 force, partsForce;
	public bool rotate;
	[Range(0, 100)]
	public float rotationSpeed;
	public float soundTimeout = 0.01f, deactivateDelay = 0.5f;
	public Transform partsHolder, baseTransform;
	public float playerCollapseDelay;
	public CollisionSound soundController;
	public int activationCount;
	public bool onlyPlayer;

	Rigidbody rig;
	BoxCollider col;
	float angle;
	AudioSource source;
	bool broken;
	Transform[] childs;
	int currentActivationCount;

	void Awake()
	{
		Respawn.AddToRespawnList(this, 0);
		// The Rigidbody and BoxCollider come from the parent, the same object that FixedUpdate
		// rotates, so the whole parent falls and spins.
		rig = GetComponentInParent<Rigidbody>();
		col = transform.parent.GetComponent<BoxCollider>();
		source = GetComponent<AudioSource>();
		rig.isKinematic = true;
		// Starts disabled so FixedUpdate does not rotate anything; Collapse turns it on only when
		// rotate is set.
		enabled = false;
		if (partsHolder)
		{
			// Parts are cached here because breaking moves them under
			// RuntimeObjectHolder.instance, and ReInit needs this list to bring them back.
			childs = new Transform[partsHolder.childCount];
			for (int i = 0; i < partsHolder.childCount; i ++)
			{
				childs[i] = partsHolder.GetChild(i);
			}
		}
		currentActivationCount = activationCount;
	}

	void FixedUpdate()
	{
		transform.parent.Rotate(Vector3.up, angle * Time.deltaTime, Space.Self);
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.layer == 9)
		{
			// With activationCount 3, the third entry brings the counter to 0, which collapses the
			// platform and schedules the base to hide. Later entries push the counter below 0, so
			// it can't reach 0 again until ReInit resets it.
			if (activationCount > 0)
			{
				currentActivationCount --;
				if (currentActivationCount == 0)
				{
					Invoke("DeactivateBase", deactivateDelay);
					// Delays under 0.01 s are treated as zero.
					if (playerCollapseDelay < 0.01f)
						Collapse();
					else
						Invoke("Collapse", playerCollapseDelay);
				}
			}
			else
				Collapse();
		}
		else if (!onlyPlayer && c.gameObject.layer == 10 && !c.transform.Equals(transform.parent))
		{
			// The check on the parent keeps the platform from reacting to its own body.
			Collapse();
			if (soundController)
				soundController.PlaySound();
			CollapsablePlatform cp = c.GetComponentInChildren<CollapsablePlatform>();
			if (cp)
				cp.Collapse();

			if (partsHolder)
			{
				// broken makes every later Collapse return early, and turning off the shared
				// collider leaves only the loose parts to collide.
				broken = true;
				enabled = false;
				col.enabled = false;
				Invoke("DeactivateBase", deactivateDelay);
				foreach (Transform child in childs)
				{
					BoxCollider bc = child.GetComponent<BoxCollider>();
					Rigidbody r = child.GetComponent<Rigidbody>();
					if (!bc)
						bc = child.gameObject.AddComponent<BoxCollider>();
					if (!r)
						r = child.gameObject.AddComponent<Rigidbody>();
					r.AddForce(partsForce);
					child.parent = RuntimeObjectHolder.instance;
				}
			}
		}
	}

	void DeactivateBase()
	{
		if (baseTransform)
			baseTransform.gameObject.SetActive(false);
	}

	public void Collapse()
	{
		// Guards against running twice, so repeated triggers or chained calls don't add the push
		// force again.
		if (!rig.isKinematic || broken)
			return;
		rig.isKinematic = false;
		rig.AddForceAtPosition(force, transform.position);
		enabled = rotate;
		// Random.Range(1, 3) returns 1 or 2, so the spin is either -rotationSpeed or
		// +rotationSpeed.
		angle = rotationSpeed * Mathf.Pow(-1, Random.Range(1, 3));
		if (source && !source.isPlaying)
			Invoke("PlaySound", soundTimeout);
	}

	void PlaySound()
	{
		if (source)
			source.Play();
	}

	public void ReInit()
	{
		enabled = broken = false;
		rig.isKinematic = true;
		if (baseTransform)
			baseTransform.gameObject.SetActive(true);
		if (partsHolder)
		{
			col.enabled = true;
			foreach (Transform child in childs)
			{
				BoxCollider bc = child.GetComponent<BoxCollider>();
				Rigidbody r = child.GetComponent<Rigidbody>();
				// Removes each part's BoxCollider and Rigidbody, including any it had before
				// breaking.
				Destroy(bc);
				Destroy(r);
				child.parent = partsHolder;
				child.SendMessage("ReInit");
			}
		}
		// Stops any pending Collapse, DeactivateBase or PlaySound so they don't fire after the
		// reset.
		CancelInvoke();
		if (soundController)
			soundController.StopSound();
		currentActivationCount = activationCount;
	}
}
