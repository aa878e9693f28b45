using UnityEngine;

/// <summary>
/// Moves the wind on to its next force after forcesTime[currentForce] seconds, then reschedules
/// itself. forcesTime must have at least one entry or Awake throws.
/// </summary>
public class WindController : MonoBehaviour
{
	public float[] forcesTime;
	Wind wind;
	int currentForce;

	void Awake()
	{
		wind = GetComponent<Wind>();
		Invoke("ChangeWindForce", forcesTime[currentForce]);
	}

	void ChangeWindForce()
	{
		currentForce++;
		if (currentForce >= wind.forces.Length)
			currentForce = 0;
		wind.SendMessage("UpdateForce");
		Invoke("ChangeWindForce", forcesTime[currentForce]);
	}
}
