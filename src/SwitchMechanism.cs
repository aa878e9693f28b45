using UnityEngine;

//Se mueve toda la plataforma en sí. Y se activa/desactiva. Se activa cuando el jugador pilla la magdalena, y se mueve. Se desactiva cuando el jugador pisa la magdalena.
//En Unity lo pongo por código pero cogemos del objeto seleccionado en su componente Mechanism, y vamos a la posición inicial y final.
public class SwitchMechanism : MechanismBase{

	public Mechanism otherMechanism;
	public bool deactivateOnExit;
	public bool deactivateAtEnd;
	public bool activatorOnly;
	public MechanismDisabler disableMechanism;
	public float activateMechanismSpeed = 5.0f;

	/// <summary>
	/// Being activated is the same as the other mechanism counting as grabbed, so its own return
	/// logic pauses while this switch drives it.
	/// </summary>
	public bool activated{
		get {
			return otherMechanism && otherMechanism.isGrabbed;
		} set {
			if(otherMechanism) otherMechanism.isGrabbed = value;
		}
	}

	void FixedUpdate (){
		if(activated) {
			otherMechanism.transform.position = Vector3.MoveTowards(otherMechanism.transform.position,
			                                                        otherMechanism.endPosition,
			                                                        activateMechanismSpeed * Time.deltaTime);
			if(deactivateAtEnd) {
				// Within 0.1 units of the end we release it, so it can start its return delay.
				if((otherMechanism.transform.position - otherMechanism.endPosition).magnitude < 0.1f) {
					activated = false;
				}
			}
		}
	}

	//Activar el mecanismo cuando pasas por al lado (interruptor)
	void OnTriggerEnter(Collider c){
		// Layer 9 counts only when activatorOnly is off; layer 13 always counts.
		if((c.gameObject.layer == 9 && !activatorOnly) || c.gameObject.layer == 13) {
			activated = true;
			// Every entry counts towards the disabler's activation total, even if already
			// activated.
			if(disableMechanism) disableMechanism.OnActivate();
		}
	}

	//Desactivar el mecanismo y vuelta para atrás
	void OnTriggerExit (Collider c){
		if(deactivateOnExit) {
			if((c.gameObject.layer == 9 && !activatorOnly) || c.gameObject.layer == 13) {
				activated = false;
			}
		}
	}
}
