/*
 * On an end notification, reparents each listed transform to newParent, or to
 * RuntimeObjectHolder.instance when newParent is unset.
 */
using UnityEngine;

public class ExitParent : MonoBehaviour, INotify {

	public Transform[] objects;
	public Transform newParent;

	public void OnEnd () {
		foreach (var o in objects)
			o.parent = newParent ? newParent : RuntimeObjectHolder.instance;
	}
	public void OnStart () { }
	public void OnReturn () { }
	public void OnCancel () { }
	public void OnExit () { }
}
