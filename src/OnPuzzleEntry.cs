/*
 * Changes the assigned controller's snapshots on every layer-9 entry into this trigger, with no
 * one-time guard.
 */
using UnityEngine;

public class OnPuzzleEntry : MonoBehaviour {
	public TransitionToSnapshots EntrySnapshotController;
	
	private void OnTriggerEnter (Collider c){
		if(c.gameObject.layer == 9){
			EntrySnapshotController.changeSnapshots();			
		}
	}
}
