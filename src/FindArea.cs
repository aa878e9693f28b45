/*
 * A one-shot trigger area. When a layer 9 collider enters, it starts its animator and treasure,
 * re-parents itself under the runtime holder 1000 units lower, and reports its id to EndLevel.
 * OnFound does the same without reporting; it also jumps the treasure straight to its end state
 * and mutes the animator's sound.
 */
using UnityEngine;

public class FindArea : MonoBehaviour
{
	public Treasure			treasure;
	public Animator			anim;
	public bool				detectTrigger;
	[HideInInspector]
	public int				id;

	void Reset()
	{
		gameObject.tag = "Find";		
	}

	void OnDrawGizmos()
	{
		BoxCollider col = GetComponent<BoxCollider>();

		Color c = Color.yellow;
		c.a = 0.5f;
		Gizmos.color = c;
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
		Gizmos.DrawCube(Vector3.zero + col.center, col.size);
	}

	void OnTriggerEnter(Collider c)
	{
		if (detectTrigger == false)
			return;

		if (c.gameObject.layer == 9)
		{
			// Cleared first so that repeated trigger entries report the item only once.
			detectTrigger = false;

			if (anim != null)
				anim.enabled = true;

			if (treasure != null)
				treasure.Animate();

			transform.parent = RuntimeObjectHolder.instance;
            transform.Translate(Vector3.down * 1000, Space.World);
			EndLevel.instance.ItemFound(id);
		}
	}

	public void OnFound()
	{
		detectTrigger = false;

		if (anim != null)
		{
			anim.enabled = true;
			var audioSource = anim.GetComponentInChildren<AudioSource>(true);
			if (audioSource != null)
				audioSource.volume = 0;
		}

		if (treasure != null)
		{
			treasure.Animate();
			treasure.AnimationEnd();
		}

		transform.parent = RuntimeObjectHolder.instance;
        transform.Translate(Vector3.down * 1000, Space.World);
	}
}
