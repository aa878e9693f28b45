/*
 * Switches the stairs controller to mode on activation, and on every physics step that a layer 9
 * collider stays in the trigger.
 */
using UnityEngine;

public class StairsActivator : MonoBehaviour, IActivable {

	public StairsController controller;
	public int mode = 1;

	public void OnActivatorEnter()
	{
		controller.ChangeMode(mode);
	}

	public void OnActivatorRestart()
	{
		
	}

	void OnTriggerStay (Collider c)
	{
		if(c.gameObject.layer == 9){
			OnActivatorEnter();
		}
	}
}
