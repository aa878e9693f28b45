/*
 * Builds a tree of light beams between prisms. When the initial line starts intersecting, this
 * prism draws pooled LineRenderers to every prism in its current group, and each of those prisms
 * does the same for its own group in turn. Activating a reflecting prism cycles it to the next
 * group, and the lines are rebuilt only while the static initOn flag is set. The line pool and
 * initOn are shared by every prism.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrismController : MonoBehaviour, IActivable, ILineIntersection {
	private static PoolManager pool;
	private static bool initOn;

	public Transform reflector;
	public int correctGroup;
	public PrismGroup[] groups;
	public LineRenderer initialLine;

	[HideInInspector]
	public bool reflecting;

	public bool updateLine;

	private int currentGroup;
	private List<LineRenderer> lines = new List<LineRenderer>();

	[System.Serializable]
	public class PrismGroup {
		public PrismController[] prism;
	}
	
	void Awake () {
		if(pool == null) {
			pool = new PoolManager();
			pool.Init(new[]{"PrismLineRenderer"});
		}

		// With several groups the start group is chosen at random, but never the correct one. With
		// one group it stays 0.
		if(groups.Length > 1) {
			currentGroup = Random.Range(0, groups.Length);
			while(currentGroup == correctGroup) {
				currentGroup = Random.Range(0, groups.Length);
			}
		}

		// LateUpdate only needs to run when line endpoints must follow moving reflectors.
		enabled = updateLine;

		if(initialLine != null) {
			foreach(var p in groups[currentGroup].prism) {
				p.CancelLines();
			}
		}
	}

	void LateUpdate () {
		if(!reflecting) {
			return;
		}
		var prism = groups[currentGroup].prism;
		// lines[i] belongs to prism[i] because SetupGroup adds them in group order. Only the far
		// endpoint is updated.
		for (int i = 0; i < prism.Length; i++) {
		  var p = prism [i];
			lines[i].SetPosition(1, p.reflector.position);
		}
	}

	void ChangeGroup () {
		if(initOn) {
			CancelLines();
		}

		// The index wraps around; with three groups, group 2 moves to group 0.
		currentGroup = ++currentGroup%groups.Length;

		if(initOn) {
			SetupGroup();
		}
	}

	/// <summary>
	/// Returns this prism's lines to the pool, then recurses through the current group, so a whole
	/// subtree goes dark.
	/// </summary>
	void CancelLines () {
		foreach(var l in lines) {
			pool.SaveObject(l.gameObject);
		}
		lines.Clear();
		reflecting = false;

		if(groups.Length <= 0) {
			return;
		}

		foreach (var p in groups[currentGroup].prism) {
			p.CancelLines();
		}
 	}

	void SetupGroup () {
		// Inactive prisms do not start beams, and so neither do any prisms downstream of them.
		if(groups.Length <= 0 || !gameObject.activeInHierarchy) {
			return;
		}
		foreach (var p in groups[currentGroup].prism) {
			var l = pool.GetObject().GetComponent<LineRenderer>();
			l.transform.parent = RuntimeObjectHolder.instance;
			l.SetPosition(0, this.reflector.position);
			l.SetPosition(1, p.reflector.position);
			lines.Add(l);
			this.reflecting = true;
			p.SetupGroup();
		}
	}

	#region IActivable implementation
	/// <summary>
	/// Only a lit prism reacts to activation, so group changes happen only while light reaches it.
	/// </summary>
	public void OnActivatorEnter ()
	{
		if(!reflecting) {
			return;
		}
		ChangeGroup ();
	}
	#endregion
	
	#region ILineIntersection implementation
	/// <summary>
	/// This prism starts the tree: it builds every downstream beam and points the initial line at
	/// the intersection point.
	/// </summary>
	public void OnIntersectionStart (Vector3 pos3D)
	{
		SetupGroup();
		initialLine.SetPosition(1, pos3D);
		initOn = true;
	}

	public void OnIntersectionUpdate (Vector3 pos3D)
	{
		initialLine.SetPosition(1, pos3D);
	}

	/// <summary>
	/// The initial line is moved to the position passed in, and initOn is cleared, so group changes
	/// stop rebuilding lines.
	/// </summary>
	public void OnIntersectionEnd (Vector3 pos3D)
	{
		CancelLines();
		initialLine.SetPosition(1, pos3D);
		initOn = false;
	}
	#endregion

	public void OnActivatorRestart ()
	{
	}
}
