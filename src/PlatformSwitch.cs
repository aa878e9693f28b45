/*
 * Polls every frame until each listed transform's Switch reports activated, then latches
 * allSwitchesActivated and calls Platform's activation; an empty array matches on the first frame.
 */
using UnityEngine;

public class PlatformSwitch : Platform {

	public Transform[] switches;
	public bool allSwitchesActivated = false;

	private void Update()
	{
		if (!allSwitchesActivated) {
			int switchesOn = 0;
			foreach (Transform switche in switches) {
				if (switche.GetComponent<Switch>().activated)
					switchesOn++;
					
			}
			if (switchesOn == switches.Length) {
				allSwitchesActivated = true;
				Activate ();
			}
		}
	}

	private new void Activate()
	{
		if (!allSwitchesActivated)
			return;
		base.Activate();
	}

	private new void Deactivate()
	{
		if (allSwitchesActivated)
			return;
		base.Deactivate();
	}

}
