/*
 * Waits until the Switch on every switches transform reports activated, then moves through the
 * target points at speed, snapping onto each once within 0.1. At the last point it loops to the
 * first if loop is set, and otherwise stays there. An empty switches array activates it on the
 * first Update.
 */
using UnityEngine;

public class PlatformMovil : MonoBehaviour
{
	public Transform[] switches;
	public Transform[] target;
	public bool loop;
	public float speed;
	public int currentTarget;
	public bool activated;
	

	void Update()
	{
		if (activated) {
			Transform t = target [currentTarget];
			float dist = (t.position - transform.position).magnitude;
			if (dist <= 0.1f) {
				transform.position = t.position;
				if (currentTarget + 1 < target.Length) {
					currentTarget++;
				} else if (loop) {
					currentTarget = 0;
				}
			} else {
				transform.position = Vector3.MoveTowards (transform.position, t.position, speed * Time.deltaTime);
			}
		} else {
			bool enable = true;

			foreach (Transform t in switches) {
				enable &= t.GetComponent<Switch>().activated;
			}
			if (enable) {
				activated = true;
			}
		}		
	}
}
