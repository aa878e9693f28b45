using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Parent of the objects made or detached while a level runs, so they stay together in the scene
/// (FloatingOrigin shifts them all at once).
/// </summary>
public static class RuntimeObjectHolder {
	private static Transform _instance;

	/// <summary>
	/// Made on first use in the running scene, and made again in the next scene once that one is
	/// gone.
	/// </summary>
	public static Transform instance {
		get {
			if (_instance == null) {
				_instance = new GameObject("RuntimeObjectHolder").transform;
			}
			return _instance;
		}
	}

	/// <summary>
	/// Platforms that CameraHighlight lights up besides the player's chain; it prunes the
	/// destroyed ones itself.
	/// </summary>
	public static List<Platform> platforms = new List<Platform>();
}
