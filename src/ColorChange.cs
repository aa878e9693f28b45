/*
 * Shows debugMat on this object while the player stands on its Platform, and otherwise restores
 * the material it had at start.
 */
using UnityEngine;
using System.Collections;

public class ColorChange : MonoBehaviour
{
	public Material debugMat, prevMat;
	public PlayerDot player;
	public Platform platform;
	public Renderer rend;

	IEnumerator Start()
	{
		// References are read one frame late; until then player may be null, and FixedUpdate does
		// nothing.
		yield return null;
		player = PlayerDot.instance;
		rend = GetComponent<Renderer>();
		platform = GetComponent<Platform>();
		prevMat = rend.sharedMaterial;
	}

	void FixedUpdate()
	{
		if (player == null)
		{
			return;
		}
		if ( player.platform.Equals(platform) )
		{
			rend.material = debugMat;
		} else {
			rend.material = prevMat;
		}
	}
}
