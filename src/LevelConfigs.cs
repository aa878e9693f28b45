using UnityEngine;

/// <summary>
/// Per-level settings, indexed by level - 1: the par time in seconds and the number of prizes.
/// </summary>
public class LevelConfigs : MonoBehaviour {
	public float[] levelsTime;
	public int[] levelsItems;

	private static LevelConfigs _instance;

	/// <summary>
	/// Looked up on first use, so callers in any Awake find it whatever order the objects wake in.
	/// </summary>
	public static LevelConfigs instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<LevelConfigs>();
			}
			return _instance;
		}
	}

	void Awake() {
		_instance = this;
	}
}
