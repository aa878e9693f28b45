using UnityEngine;

//Determina si un objeto cayendo a peso colisiona/cae con suficiente velocidad como para emitir sonido por ejemplo con los bicharracos.
public class ObjectLand : MonoBehaviour {
	
	public RandomSoundTimer source;
	public ParticleSystem particle;
	public float lastVel;
	public float minVel;
	public float maxVel;

	Rigidbody rig;

	void Start () {
		rig = GetComponent<Rigidbody>();
	}

	//Guardamos la velocidad en local, de la caja en este caso, pero ponemos en el script del objeto que queremos también, no solo de cajas
	void FixedUpdate() {
		lastVel = rig.velocity.y;
	}

	void OnCollisionEnter (Collision c) {
		// Falling is negative, so only a fall faster than minVel plays effects.
		if(lastVel < minVel) {
			//Si cae con suficiente velocidad, convierto la velocidad a un rango de 0-1 para el volumen del sonido.
			if(source != null) {
				// Volume maps minVel to 0 and maxVel to 1 and clamps; minVel equal to maxVel
				// divides by zero.
				source.source.volume = Mathf.Clamp01((lastVel - minVel) / (maxVel - minVel));
				source.OnActivatorEnter();
			}
			if(particle != null) {
				particle.Play ();
			}
		}
	}
}
