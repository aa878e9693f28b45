/*
 * Asset grouping sound clip sets for each movement action with particle prefabs and tint colors
 * for moving, landing and sliding.
 */
using UnityEngine;

public class AudioMaterial : ScriptableObject {
	public AudioClip[] WalkSounds;
	public AudioClip[] RunSounds;
	public AudioClip[] LandSounds;
	public AudioClip[] TakeoffSounds;
	public AudioClip[] ClimbSounds;
	public AudioClip[] GrabSounds;
	public AudioClip[] SlideSounds;
	public AudioClip[] RollSounds;

	public GameObject MoveParticle;
	public GameObject LandParticle;
	public GameObject SlideParticle;
	public Color MoveColor = Color.white;
	public Color LandColor = Color.white;
	public Color SlideColor = Color.white;
}
