/*
 * While a collider on layer 9 is inside this trigger, a fresh grab press toggles every IActivable
 * found on the listed objects. It then calls the player controller's OnTouchEnter.
 */
using UnityEngine;
using System.Collections.Generic;

public class BarsController : MonoBehaviour {

	public GameObject[] objects;
	public float delay = 1f;
	public bool deactivateAfterUse;

	protected float currentDelay;
	protected List<IActivable> barScripts = new List<IActivable>();
	protected bool hasReleased = true;
	protected bool player;
	protected bool activated;
	protected PlayerController controller;

	void Start ()
	{
		foreach(var o in objects){
			var scripts = o.GetComponents<IActivable>();
			foreach(var s in scripts){
				barScripts.Add(s);
			}
		}
		controller = PlayerDot.instance.GetComponent<PlayerController>();
	}
	
	void Update ()
	{
		currentDelay += Time.deltaTime;
		if(player){
			// A press counts only if grab was released since the last one and more than delay
			// seconds have passed. With delay 1, a second press 0.5 s later is ignored.
			if(controller.grab && hasReleased && currentDelay > delay){
				foreach(var b in barScripts){
					b.OnActivatorEnter();
				}
				activated = !activated;
				currentDelay = 0;
				if(deactivateAfterUse)
					enabled = false;
				controller.OnTouchEnter();
			}
			hasReleased = !controller.grab;
		}
	}

	void OnTriggerEnter (Collider c)
	{
		if(c.gameObject.layer == 9)
			player = true;
	}

	void OnTriggerExit (Collider c)
	{
		if(c.gameObject.layer == 9)
			player = false;
	}
}
