/*
 * Holds a stickToGround flag; its trigger handlers do nothing.
 */
using UnityEngine;

public class StickToGround : MonoBehaviour 
{
    public bool stickToGround = true;
    
    void OnTriggerEnter(Collider c)
	{

	}

	void OnTriggerExit(Collider c)
	{

	}
}
