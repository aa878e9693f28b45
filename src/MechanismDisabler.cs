using UnityEngine;

//Esta clase habilita o no un mecanismo, es decir Palancas o magdalenas habilitadas para mover o no, se gestiona en el escenario entero desde cualquier mecanismo.

public class MechanismDisabler : MonoBehaviour{
	public bool activateMechanism;
	public MechanismBase[] mechanisms;

	public bool platformActivated;
	public Platform platform;

	private int currentActivationsCount;

	public int activationsCount = 1;

	void Start(){
		if (platform) {
			platform.activated = platformActivated;
		}
	}

	public void OnActivate () {
		currentActivationsCount++;
		if(currentActivationsCount != activationsCount){
			return;
		}
		if(activateMechanism) {
			Enable();
		}
		else {
			Disable();
		}
	}

	void Disable () {
		foreach(MechanismBase mech in mechanisms) {
			mech.enabled = false;
		}
		if (platform) {
			platform.activated = false;
		}
	}

	void Enable () {
		foreach(MechanismBase mech in mechanisms) {
			mech.enabled = true;
		}
		if (platform) {
			platform.activated = true;
		}
	}
}
