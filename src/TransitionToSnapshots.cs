using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Blends the mixer to its snapshots with their weights.
/// </summary>
public class TransitionToSnapshots : MonoBehaviour {

	public AudioMixer mixer;
	public AudioMixerSnapshot[] snapshots;
	public float[] weights;
	public float transitionTime = 1f;

	public void changeSnapshots () {
		mixer.TransitionToSnapshots(snapshots, weights, transitionTime);
	}
}
