/*
 * Reports never finished, so anything waiting on it never completes.
 */
using UnityEngine;

public class NeverReady : MonoBehaviour, IReady {
	public bool HasFinished()
	{
		return false;
	}
	
	public void OnFinish()
	{
		
	}
}
