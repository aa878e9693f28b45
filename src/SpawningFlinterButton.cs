/*
 * Passes each activation to the puzzle as a press of buttonNumber.
 */
using UnityEngine;

public class SpawningFlinterButton : MonoBehaviour, IActivable {

	public int buttonNumber;
	public SpawningFlinter flinter;

	public void OnActivatorEnter()
	{
		flinter.ButtonPressed(buttonNumber);
	}

	public void OnActivatorRestart(){}
}
