using UnityEngine;

/// <summary>
/// One source for the tetris puzzle: the movement loop while a part travels, and single clips for
/// a new part, an insert and a restart, each replacing the loop.
/// </summary>
public class TetrisSoundController : MonoBehaviour {

	public AudioSource source;
	public AudioClip movementSound;
	public AudioClip insertSound;
	public AudioClip newPieceSound;
	public AudioClip restartSound;

	void Awake () {
		if(!source)
			source = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Called every frame while the part is far from its slot, so a running loop is left alone.
	/// </summary>
	public void PlayMovementPiece () {
		if(source.clip == movementSound && source.isPlaying)
			return;
		source.clip = movementSound;
		source.loop = true;
		source.Play();
	}

	public void PlayInsertSound () {
		PlayOnce(insertSound);
	}

	public void StartNewPiece () {
		PlayOnce(newPieceSound);
	}

	public void PlayRestartSound () {
		PlayOnce(restartSound);
	}

	void PlayOnce (AudioClip clip) {
		source.clip = clip;
		source.loop = false;
		source.Play();
	}
}
