/*
 * Runs a piece-placing puzzle as a state machine in which TetrisAction names the step FixedUpdate
 * runs. WaitingPiece chooses a random unplaced part. MovingPiece carries it toward the target the
 * camera points at, and InsertingPiece slides it in or, if blocked, hands off to ResetPieces.
 * ResetPieces and ResetMovingPiece pull every placed part back to the start. The component stays
 * enabled only while an action is set, and done is set once all parts are placed.
 */
using UnityEngine;
using System;

public class TetrisConnector : MonoBehaviour, IActivable, IReady {

	public Transform[] tetrisParts;
	public Transform[] tetrisPartsHighlight;
	public Transform[] tetrisPartsHighlightColored;
	public Transform defaultTarget;
	public Transform startPosition;

	public LayerMask targetLayer;

	public bool activateOnAwake;

	/// <summary>
	/// Indexes match tetrisParts, tetrisPartsHighlight and tetrisPartsHighlightColored.
	/// </summary>
	public bool[] placedParts;

	public bool done = false;
	public bool disable = false;

	public Material coloredMaterial;
	public Color[] colors;

	public TetrisSoundController SoundController;

	private Transform lastTarget;
	private Transform currentPart;
	private Transform currentPartHighlight;

	private int currentPartIndex;

	public float moveSpeed = 5.0f;
	public float speedMultiplier = 8.0f;
	public float minDistance = 5.0f;
	public float switchTime = 1.0f;

	private Action TetrisAction;

	private Transform cam;
	private PlayerController controller;
	private Rigidbody[] rigs;

	void Awake () {
		cam = Camera.main.transform;
		enabled = false;
		// All parts start unplaced and hidden, and every rigidbody is cached for InsertingPiece's
		// sweep test.
		placedParts = new bool[tetrisParts.Length];//starts as false

		rigs = new Rigidbody[tetrisParts.Length];
		for (int i = 0; i < tetrisParts.Length; i++) {
			var t = tetrisParts[i];
			rigs[i] = t.GetComponent<Rigidbody>();
			t.gameObject.SetActive(false);
		}
		foreach(var t in tetrisPartsHighlight) {
			t.gameObject.SetActive(false);
		}
		foreach(var t in tetrisPartsHighlightColored) {
			t.gameObject.SetActive(false);
		}

		if(activateOnAwake) {
			OnActivatorEnter();
		}
	}
	
	void Start() {
		controller = PlayerDot.instance.GetComponent<PlayerController>();
	}

	void FixedUpdate () {
		if(TetrisAction != null) {
			TetrisAction();
		}
		else {
			// Every path that clears TetrisAction also disables the component, so this branch runs
			// only if that pairing is broken.
			Debug.LogError("Estado inalcanzable");
		}
	}

	public void OnActivatorEnter()
	{
		if(done) {
			return;
		}
		disable = false;
		// A running machine is left alone; entering again only clears disable.
		if(TetrisAction == null) {
			enabled = true;
			TetrisAction = WaitingPiece;
		}
	}

	public void OnActivatorRestart() {
		if(done) {
			return;
		}
		disable = true;

		if(TetrisAction != null) {
			// Marking the current part as placed makes ResetPieces pull it back along with the
			// others. disable then makes the reset end by stopping instead of starting a new
			// piece.
			placedParts[currentPartIndex] = true;
			tetrisPartsHighlight[currentPartIndex].gameObject.SetActive(false);
			tetrisPartsHighlightColored[currentPartIndex].gameObject.SetActive(false);
			TetrisAction = ResetPieces;
		}
	}

	private void MovingPiece() {
		// Distances are compared as depth in camera space. While the part is more than minDistance
		// deeper or shallower than its target, the target follows the single targetLayer collider
		// under the camera's forward ray. Zero or several hits keep the old target.
		var targetZ = cam.InverseTransformPoint(lastTarget.position).z;
		var partZ = cam.InverseTransformPoint(currentPart.position).z;

		var magnitude = Mathf.Abs(targetZ - partZ);

		if(magnitude > 2.0f && SoundController) {
			SoundController.PlayMovementPiece();
		}

		if(magnitude > minDistance) {
			var hits = Physics.RaycastAll(cam.position, cam.forward, float.PositiveInfinity, targetLayer);
			if(hits.Length == 1) {
				var h = hits[0];
				currentPartHighlight.position = h.collider.transform.position;
				lastTarget = h.collider.transform;
			}
		} else {
			currentPartHighlight.gameObject.SetActive(false);
		}

		var dir = lastTarget.position - currentPart.position;

		// Example: with moveSpeed 5 and speedMultiplier 8, the piece moves 5 units per second, or
		// 40 while the player grabs.
		float dist = Time.deltaTime * moveSpeed * (controller.grab? speedMultiplier : 1);
		currentPart.position = Vector3.MoveTowards(currentPart.position, lastTarget.position, dist);
		// dir is measured before this step's move, so arrival is detected on the step after the
		// part reaches the target.
		if(dir.sqrMagnitude < 0.0001f) {
			currentPart.position = lastTarget.position;
			TetrisAction = InsertingPiece;
		}
	}

	private void InsertingPiece() {
		// A piece is inserted by sliding 5 units along world x from its target.
		var insertedPos = lastTarget.position + Vector3.right*5.0f;
		var dir = insertedPos - currentPart.position;
		float dist = Time.deltaTime * moveSpeed * speedMultiplier;
		bool insertable = true;
		// The sweep covers only this step's distance. Any layer-13 hit stops insertion and resets
		// every placed part.
		foreach(var h in rigs[currentPartIndex].SweepTestAll(dir, dist)) {
			if(h.collider.gameObject.layer == 13) {
				insertable = false;
				break;
			}
		}
		if(insertable) {
			currentPart.position = Vector3.MoveTowards(currentPart.position, insertedPos, dist);
			if(dir.sqrMagnitude < 0.0001f) {
				currentPart.position = insertedPos;
				placedParts[currentPartIndex] = true;
				TetrisAction = WaitingPiece;
				if(SoundController) {
					SoundController.PlayInsertSound();
				}
			}
		}
		else {
			placedParts[currentPartIndex] = true;
			TetrisAction = ResetPieces;
		}
	}

	private void WaitingPiece() {
		// done becomes true only if every part is placed; with no parts it is true at once.
		done = true;
		foreach(var p in placedParts) {
			done &= p;
		}

		if(done) {
			TetrisAction = null;
			enabled = false;
			return;
		}

		lastTarget = defaultTarget;
		//Look for a non-placed part
		currentPartIndex = UnityEngine.Random.Range(0, placedParts.Length); // Inclusive, Exclusive; Rand [0, placedParts.Lenght-1]
		// Rejection sampling is used here, and it ends because the check above guarantees at least
		// one unplaced part.
		while(placedParts[currentPartIndex]) {
			currentPartIndex = UnityEngine.Random.Range(0, placedParts.Length);
		}
		currentPart = tetrisParts[currentPartIndex];
		currentPart.position = startPosition.position;
		currentPart.gameObject.SetActive(true);

		currentPartHighlight = tetrisPartsHighlight[currentPartIndex];
		currentPartHighlight.position = lastTarget.position;
		currentPartHighlight.gameObject.SetActive(true);
		if(SoundController) {
			SoundController.StartNewPiece();
		}
		TetrisAction = MovingPiece;
	}

	private void ResetPieces() {
		bool placed = false;
		foreach(var p in placedParts) {
			placed |= p;
		}
		if(placed) {
			// This picks a random placed part to return; the loop ends because placed is true.
			while(!placedParts[currentPartIndex]) {
				currentPartIndex = UnityEngine.Random.Range(0, placedParts.Length);
			}
			if(SoundController) {
				SoundController.PlayRestartSound();
			}
			currentPart = tetrisParts[currentPartIndex];
			TetrisAction = ResetMovingPiece;
		} else if(disable) {
			enabled = disable = false;
			TetrisAction = null;
		} else {
			TetrisAction = WaitingPiece;
		}
	}

	private void ResetMovingPiece() {
		// Returning parts move at twice the insert speed, 80 units per second with the defaults,
		// and arrive within 0.1 units.
		currentPart.position = Vector3.MoveTowards(currentPart.position, startPosition.position, Time.deltaTime*moveSpeed*speedMultiplier*2.0f);
		if((startPosition.position - currentPart.position).sqrMagnitude < 0.01f) {
			currentPart.position = startPosition.position;
			currentPart.gameObject.SetActive(false);
			placedParts[currentPartIndex] = false;
			TetrisAction = ResetPieces;
		}
	}

	#region IReady implementation

	public bool HasFinished ()
	{
		return done;
	}

	public void OnFinish ()
	{
	}
	#endregion
}
