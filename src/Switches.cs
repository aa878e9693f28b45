/*
 * Switch latches `activated` when a layer 9 or 13 collider enters and turns its material green.
 * Activator2 adds clearing that latch and restoring the base color when such a collider leaves.
 * ActivateObject polls a Switch on its own object and, on the first frame it finds it on, enables
 * its listed objects and components. ObjectActivatorController instead calls IActivable scripts on
 * its listed objects directly, and respawn can reset it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateObject : MonoBehaviour 
{
	Switch 			switchScript;
	public GameObject[]	activableObjects;
	public MonoBehaviour[] activableComponents;

	void Awake()
	{
		switchScript = GetComponent<Switch>();
	}

	void LateUpdate()
	{
		if (switchScript.activated)
		{
			foreach (GameObject go in activableObjects)
				go.gameObject.SetActive(true);

			foreach (MonoBehaviour m in activableComponents)
				m.enabled = true;

			// Runs only once: switching off afterwards does not undo the activation.
			enabled = false;
		}
	}
}

public class Activator2 : Switch
{
	void DeactivateSwitch()
	{
		activated = false;
		
		if (GetComponent<Renderer>() != null)
			GetComponent<Renderer>().material.color = baseColor;
	}

	void OnTriggerExit(Collider c)
	{
		if (activated == false)
			return;

		if (c.gameObject.layer == 9 || c.gameObject.layer == 13)
		{
			DeactivateSwitch();
		}
	}
}

public class ObjectActivatorController : MonoBehaviour, IRespawn 
{
	public bool							activated;
	public bool 						isPlayerActivable;
	public bool 						isRespawnable;
	public GameObject[]					activableObjects;
	List<IActivable>					activableScripts = new List<IActivable>();

	void Start()
	{
		foreach (GameObject go in activableObjects)
		{
			// Scripts are gathered once in Start, so IActivable components added later are never
			// notified.
			var scripts = go.GetComponents<IActivable>();
			foreach (IActivable script in scripts)
				activableScripts.Add(script);
		}

		if (isRespawnable)
			Respawn.AddToRespawnList(this, 0);
	}

	void ActivateSwitch()
	{
		activated = true;

		foreach (IActivable script in activableScripts)
			script.OnActivatorEnter();
	}

	void OnTriggerEnter(Collider c)
	{
		if (activated)
			return;

		// Layer 13 triggers activation unconditionally; layer 9 triggers it only when
		// isPlayerActivable is set.
		if (c.gameObject.layer == 13 || (isPlayerActivable && c.gameObject.layer == 9))
		{
			ActivateSwitch();
		}
	}

	#region Respawn

	public void ReInit()
	{
		if (!isRespawnable)
			return;

		// Restart notifications go out only if the controller fired since the last reset.
		if (!activated)
			return;

		activated = false;
		foreach (IActivable script in activableScripts)
			script.OnActivatorRestart();
	}

	#endregion

	void OnDrawGizmos()
	{
		var color = Color.green;
		color.a = 0.3f;
		Gizmos.color = color;

		// The cube is raised by half its scaled height so that its base sits at the object's
		// position.
		Gizmos.DrawCube(transform.position + (transform.up * transform.lossyScale.y * 0.5f), transform.lossyScale);
	}
}

public class Switch : MonoBehaviour 
{
	public bool activated;

	public Color baseColor;

	void Awake()
	{
		if (GetComponent<Renderer>() != null)
           GetComponent<Renderer>().material.color = baseColor;
	}

    void ActivateSwitch()
    {
        activated = true;

        if (GetComponent<Renderer>() != null)
            GetComponent<Renderer>().material.color = Color.green;
    }

    protected void OnTriggerEnter(Collider c)
    {
		if (activated)
			return;

		if (c.gameObject.layer == 9 || c.gameObject.layer == 13)
        {
            ActivateSwitch();
        }
    }
}
