/*
 * Forwards each INotify call to the INotify components gathered from the sendNotify objects in
 * Awake, in the order they were found.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotifyRelay : MonoBehaviour, INotify {
	public GameObject[] sendNotify;
	private List<INotify> notify;
	
	void Awake()
	{
		notify = new List<INotify>();
		foreach(GameObject go in sendNotify)
		{
			INotify[] script = go.GetComponents<INotify>();
			foreach(INotify s in script)
			{
				// Skipping itself stops a relay listed on its own object from calling itself
				// endlessly; a GameObject listed twice gets its components called twice.
				if(!ReferenceEquals(s, this))
					notify.Add(s);
			}
		}
	}
	
	public void OnStart()
    {
        foreach (INotify i in notify)
        {
            i.OnStart();
        }
    }

    public void OnEnd()
    {
		foreach (INotify i in notify)
        {
            i.OnEnd();
        }
    }

    public void OnReturn()
    {
		foreach (INotify i in notify)
        {
            i.OnReturn();
        }
    }

    public void OnCancel()
    {
		foreach (INotify i in notify)
        {
            i.OnCancel();
        }
    }
	
	 public void OnExit()
    {
		foreach (INotify i in notify)
        {
            i.OnExit();
        }
    }
	
}
