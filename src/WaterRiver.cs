using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A river running from init to end. While enabled it keeps one plane loading at
/// highestConnection (a fraction of the way from init to end) that grows toward end at velocity;
/// once disabled its planes run on downstream, thin out and go back to their pool.
/// </summary>
public class WaterRiver : MonoBehaviour {

	public Transform init, end;
	public float velocity = 1f;
	[Range(0, 1)]
	public float highestConnection;
	public bool slippery;
	/// <summary>
	/// A river that may turn over: water runs downhill, so when end rises above init the two swap,
	/// the water already laid fades where it is and new water runs from the new init.
	/// </summary>
	public bool revert;
	/// <summary>
	/// Keeps its planes on respawn.
	/// </summary>
	public bool dontReset;

	[HideInInspector]
	public List<WaterPlane> planes = new List<WaterPlane>();

	public float length {
		get {
			return Vector3.Distance(init.position, end.position);
		}
	}

	private GameObjectPool pool {
		get {
			return slippery ? WaterPlanePool.slippery : WaterPlanePool.normal;
		}
	}

	void Start () {
		// Planes placed in the scene for this river start full.
		foreach(var p in FindObjectsOfType<WaterPlane>()) {
			if(p.initialRiver == this) {
				p.pool = pool;
				p.river = this;
				p.position = highestConnection;
				p.ExpandPlane();
			}
		}
	}

	void Update () {
		if(revert && end.position.y > init.position.y) {
			Transform t = init;
			init = end;
			end = t;
			foreach(var p in planes) {
				p.reversing = true;
			}
		}
		if(!planes.Exists(p => p.state == WaterPlane.States.Loading && !p.reversing)) {
			LayPlane();
		}
	}

	void OnDisable () {
		// Without supply the water moves on down the river.
		foreach(var p in planes) {
			p.state = WaterPlane.States.Moving;
		}
	}

	void LayPlane () {
		GameObjectPool p = pool;
		WaterPlane plane = p.GetObject().GetComponent<WaterPlane>();
		plane.pool = p;
		plane.position = highestConnection;
		plane.transform.position = Vector3.Lerp(init.position, end.position, highestConnection);
		plane.river = this;
	}
}
