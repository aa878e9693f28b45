/*
 * Empty MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class PlayAnimation : MonoBehaviour 
{
	void Start () {
	
	}
	
	void Update () {
	
	}
}
