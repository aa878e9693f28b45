/*
 * Drives a treasure's presentation. Animate and AnimationEnd show and hide it, ChiquitoChiquito
 * enables shrinking toward zero scale, and Move glides it toward a target's position and rotation,
 * then hides it after a delay.
 */
using UnityEngine;

public class Treasure : MonoBehaviour 
{
	public float		speed = 2f;
	public float		rotationSpeed = 25f;
	public float		sizeSpeed = 0.1f;
	Transform			target;
	bool				chiquitoChiquito = false;
	bool 				move = false;

	void Reset()
	{
		// Resetting the component in the editor leaves it disabled, so Update stays idle until
		// ChiquitoChiquito enables it.
		enabled = false;
	}

	void Update()
	{
		if (chiquitoChiquito)
		{
			transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.deltaTime * sizeSpeed);
		}

		if (move)
		{
			transform.position = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * speed);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation, Time.deltaTime * rotationSpeed);
		}
	}

	public void ChiquitoChiquito()
	{
		enabled = true;
		chiquitoChiquito = true;
	}

	public void Move(Transform t)
	{
		target = t;
		move = true;
		// The delay equals the time the shrink takes at sizeSpeed. Example: scale (1,1,1) has
		// magnitude about 1.73, so with sizeSpeed 0.1 the treasure hides after about 17 seconds.
		Invoke("Disable", transform.localScale.magnitude / sizeSpeed);
	}

	public void Animate()
	{
		gameObject.SetActive(true);
	}

	public void AnimationEnd()
	{
        gameObject.SetActive(false);
	}

	void Disable()
	{
		gameObject.SetActive(false);
	}
}
