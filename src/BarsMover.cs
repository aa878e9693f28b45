/*
 * Flips the attached Platform's activated flag on each activation, starting from the inspector
 * value copied in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Platform))]
public class BarsMover : MonoBehaviour, IActivable {

	public bool activated;

	Platform platform;

	void Awake(){
		platform = GetComponent<Platform>();
		platform.activated = activated;
	}

	public void OnActivatorEnter()
	{
		activated = !activated;
		platform.activated = activated;
	}

	public void OnActivatorRestart(){}
}
