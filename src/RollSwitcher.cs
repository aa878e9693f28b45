/*
 * A layer-9 collider entering this trigger calls PlayerDot's Roll with roll.
 */
using UnityEngine;

public class RollSwitcher : MonoBehaviour
{
	public bool roll;
	
	void OnTriggerEnter (Collider c)
	{
		if(c.gameObject.layer == 9)
		{
			PlayerDot.instance.Roll(roll);
		}
	}
}
