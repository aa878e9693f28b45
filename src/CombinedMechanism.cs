/*
 * Moves this object through a chain of waypoints, one stage at a time, once every listed mechanism
 * reports being at its limit. Update waits for that, then starts the move and disables the
 * mechanisms. FixedUpdate carries the move to the next waypoint, then resets and reenables the
 * mechanisms and starts a one-second pause before the next check. After the last waypoint the
 * component turns itself off, and ReInit returns it to the start.
 */
using UnityEngine;

public class CombinedMechanism : MechanismBase, IRespawn {
	public Mechanism[] mechanisms;
	public Transform[] moveTransforms;
	public float moveSpeed;
	public CombinedMechanismSound soundController;
	
	private bool move;
	private Vector3[] positions;
	private int currentPosition = 1;
    private float delay = -1f;

    // Use this for initialization
    void Awake () {
		// Slot 0 holds the start position, so the first target is index 1 and moveTransforms[k]
		// lands in positions[k+1].
		positions = new Vector3[moveTransforms.Length+1];
		positions[0] = transform.position;

		for (int i = 0; i < moveTransforms.Length;i ++ ) {
			positions[i+1] = moveTransforms[i].position;
		}
		Respawn.AddToRespawnList(this, 0);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if(!move) return;

		transform.position = Vector3.MoveTowards(transform.position,
			positions[currentPosition], moveSpeed * Time.deltaTime);
		if ((transform.position - positions[currentPosition]).sqrMagnitude <= 0) {

            delay = 1f;
            transform.position = positions[currentPosition];
			foreach(Mechanism m in mechanisms){
				m.SetInitialPositions();
				m.enabled = true;
			}
			
			move = false;
			
			if(soundController){
				soundController.StopMechanismSound();
			}

			currentPosition++;
			if(currentPosition >= positions.Length)
				enabled = false;
		}
	}
	
	void Update(){
		if(move) return;

        if (delay > 0f) {
            delay -= Time.deltaTime;
            return;
        }

		bool mayExit = true;
		
		foreach(Mechanism m in mechanisms){
			// With an empty mechanisms array mayExit stays true, so the move starts at once.
			mayExit &= m.isAtLimit;
		}
		
		if(mayExit){
			move = true;
			
			if(soundController){
				soundController.PlayMechanismSound();
			}

			foreach(Mechanism m in mechanisms){
				m.MuteTimerSound();
				m.enabled = false;
			}
		}
	}
	
	public void ReInit() {
		currentPosition = 1;
		transform.position = positions[0];
		move = false;
		
		if(soundController){
			soundController.StopMechanismSound();
		}

        delay = -1f;

		foreach(Mechanism m in mechanisms){
			m.SetInitialPositions();
			m.enabled = true;
		}
		enabled = true;
	}
}
