using UnityEngine;

/// <summary>
/// Reschedules itself every forcesTime[currentForce] seconds. forcesTime must have at least one
/// entry or Awake throws.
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
		if (currentForce >= wind.forces.Length)
			currentForce = 0;
		Invoke("ChangeWindForce", forcesTime[currentForce]);
	}
}
