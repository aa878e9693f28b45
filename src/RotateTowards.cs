using UnityEngine;

/// <summary>
/// Turns toward a target rotation while enabled; activation toggles it.
/// </summary>
public class RotateTowards : MonoBehaviour, IActivable {

	public Transform target;
	public float speed;

	void FixedUpdate(){
		transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation, speed * Time.deltaTime);
	}

	public void OnActivatorEnter()
	{
		enabled = !enabled;
	}

	public void OnActivatorRestart(){}
}
