using UnityEngine;

//Mecanismo de muelle y flor: al mover este mecanismo se desplaza el otro mecanismo en la misma proporción de su recorrido.

//RequireComponent fuerza a que haya un Mechanism a la vez en el mismo objeto.
[RequireComponent (typeof (Mechanism))]
public class PullMechanism : MechanismBase{
	public Mechanism otherMechanism;
	Mechanism myMechanism;
	float totalDist = 0;
	Vector3 dir;

	void Awake () {
		myMechanism = GetComponent<Mechanism>();
		// Distance from this mechanism's start to its end; the other mechanism is placed by the
		// fraction of it already travelled.
		totalDist = (myMechanism.endPosition - myMechanism.startPosition).magnitude;
		dir = otherMechanism.endPosition - otherMechanism.startPosition;

	}

	void FixedUpdate () {
		if(otherMechanism){
			float pos = (myMechanism.startPosition - transform.position).magnitude;
			// Half of my path moves the other half of its path, e.g. 1 of 2 units puts it at start
			// + dir * 0.5.
			otherMechanism.transform.position = otherMechanism.startPosition + dir * (pos / totalDist);
			// Stops copying once my own Mechanism has returned home and disabled itself.
			enabled = myMechanism.enabled;
		}
	}
}
