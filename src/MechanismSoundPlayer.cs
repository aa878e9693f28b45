using UnityEngine;

//Sonidos de la palanca/magdalena: arrastre mientras el jugador la mueve y temporizador mientras vuelve. Mechanism los pide en cada frame.
public class MechanismSoundPlayer : MonoBehaviour {

	public AudioSource source;
	public AudioClip grabbedSound;		//Arrastre de la magdalena
	public AudioClip timingSound;		//Temporizador mientras regresa

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	public void PlayGrabbedSound () {
		Loop(grabbedSound);
	}

	public void PlayTimingSound () {
		Loop(timingSound);
	}

	public void StopSound () {
		source.Stop();
	}

	//Para el temporizador si se ha quedado sonando
	public void MuteTimerSound () {
		if(source.clip == timingSound)
			source.Stop();
	}

	//Solo empieza si no está ya sonando ese mismo clip, así se puede llamar en cada frame
	void Loop (AudioClip clip) {
		if(source.clip == clip && source.isPlaying)
			return;
		source.clip = clip;
		source.loop = true;
		source.Play();
	}
}
