/*
 * Moves this object toward target at speed units per second each physics step. Both activation and
 * restart switch the component on or off.
 */
using UnityEngine;

public class MoveTowards : MonoBehaviour, IActivable {

	public Transform target;
	public float speed;
	public bool onActivatorRestart;

	void FixedUpdate(){
		transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
	}

	public void OnActivatorEnter()
	{
		enabled = !enabled;
	}

	public void OnActivatorRestart()
	{
		enabled = !enabled;
	}
}
