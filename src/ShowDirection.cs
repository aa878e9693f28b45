/*
 * Holds transforms, labels, a canvas and a per-platform text dictionary, and reads the player's
 * current platform through private properties.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShowDirection : MonoBehaviour {
	public Transform playerRot, platformRot, controllerRot, localRot, platformRightRot;
	public PlayerDot player;
	public PlayerController controller;
	public UILabel labelDot, labelAtan, labelMove, labelLocalMove;
	public GameObject text;
	public Canvas canvas;
	Dictionary<Platform, UnityEngine.UI.Text> pTexts;

	void Start () {
	}

	void Update()
	{
	}

	Platform platform
	{
		get { return player.platform; }
	}

	bool useOnlyRight
	{
		// These properties go through player.platform, so they need player and its platform to be
		// set.
		get { return platform.useOnlyRight; }
	}

	bool useOnlyLeft
	{
		get { return platform.useOnlyLeft; }
	}

	public void clear()
	{
	}
}
