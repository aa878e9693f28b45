using UnityEngine;

/// <summary>
/// Waits the given seconds of real time, so it also ends while Time.timeScale is 0 (the menus
/// that use it animate on unscaled time).
/// </summary>
public class WaitForFixedSeconds : CustomYieldInstruction {
	private float waitUntil;

	public WaitForFixedSeconds(float seconds) {
		waitUntil = Time.realtimeSinceStartup + seconds;
	}

	public override bool keepWaiting {
		get { return Time.realtimeSinceStartup < waitUntil; }
	}
}
