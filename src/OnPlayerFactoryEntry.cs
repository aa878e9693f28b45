/*
 * Changes audio snapshots through the required TransitionToSnapshots component when an activator
 * enters. A restart only prints a message.
 */
using UnityEngine;
#pragma warning disable 0168
#pragma warning disable 0219

[RequireComponent (typeof(TransitionToSnapshots))]
public class OnPlayerFactoryEntry : MonoBehaviour, IActivable {
	private TransitionToSnapshots soundController;
	
	void Awake(){
		soundController = GetComponent<TransitionToSnapshots>();
	}
	
	public void OnActivatorEnter() {
		soundController.changeSnapshots();
	}
	
	public void OnActivatorRestart() {
		print("Restart");
	}
}
