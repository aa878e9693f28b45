/*
 * Stops player control and ends the level when the player layer enters.
 */
using UnityEngine;

public class LevelGoal : MonoBehaviour {
	public void OnTriggerEnter(Collider c){
		if(c.gameObject.layer == 9){
			PlayerDot.instance.activate = false;
			
			EndLevel.instance.ReachedLevelGoal();
		}
	}
}
