/*
 * Scales the player's move speed multiplier while a layer 9 collider is inside and divides it back
 * out on exit. For example, 0.5 halves it on entry, and multiplying by 1/0.5 = 2 restores it on
 * exit.
 */
using UnityEngine;

public class PlayerStopper : MonoBehaviour 
{
	public float		velocityMultiplier;
	private PlayerDot	player;

	void Start()
	{
		player = PlayerDot.instance;
	}

	void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.layer == 9)
		{
			player.moveSpeedMultiplier *= velocityMultiplier;
		}
	}

	void OnTriggerExit(Collider c)
	{
		if (c.gameObject.layer == 9)
		{
			player.moveSpeedMultiplier *= (1 / velocityMultiplier);
		}
	}
}
