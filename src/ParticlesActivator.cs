using UnityEngine;

//Lanza las partículas al entrar el jugador y las para cuando acaba su duración.
public class ParticlesActivator : MonoBehaviour, IRespawn{

	public ParticleSystem particles;

	void Awake(){
		// Starts stopped so it only plays after an entry.
		particles.Stop();
	}

	//Cuando entramos en contacto con el objeto en cuestión empieza, y a los n segundos se mete aquí a parar el sistema de partículas.
	void OnTriggerEnter(Collider c) {
		if(c.gameObject.layer == 9) {
			particles.Play();
			// Stops after one main duration; a repeated entry starts the count again.
			CancelInvoke("StopParticles");
			Invoke("StopParticles", particles.main.duration);
		}
	}

	//paramos
	void StopParticles() {
		particles.Stop();
	}

	//Función de contrato con IRespawn, paramos
	public void ReInit() {
		particles.Stop();
	}
}
