using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Options of the in-game menu. resolution is the render scale, 1 for the full screen; it is kept
/// in prefs. Listeners hear OnOptionsLoaded once the options are read and OnOptionsChanged on
/// each change.
/// </summary>
public class OptionsGUI : MonoBehaviour {
	[System.Serializable]
	public class GameObjectArray {
		public GameObject[] gameObjects;
	}

	private const string KEY_RESOLUTION = "Resolution";

	private static OptionsGUI instance;
	private static List<IOptions> listeners = new List<IOptions>();

	private float _resolution = 1f;

	public float resolution {
		get { return _resolution; }
		set {
			_resolution = value;
			GlobalConfig.SetFloat(KEY_RESOLUTION, value);
			GlobalConfig.Save();
			foreach (IOptions listener in Listeners()) {
				listener.OnOptionsChanged(this);
			}
		}
	}

	/// <summary>
	/// Tells the listener at once when the options are already read, else when they are.
	/// </summary>
	public static void AddOnOptionsListener(IOptions listener) {
		if (!listeners.Contains(listener)) {
			listeners.Add(listener);
		}
		if (instance != null) {
			listener.OnOptionsLoaded(instance);
		}
	}

	void Awake() {
		instance = this;
		_resolution = GlobalConfig.GetFloat(KEY_RESOLUTION, 1f);
		foreach (IOptions listener in Listeners()) {
			listener.OnOptionsLoaded(this);
		}
	}

	/// <summary>
	/// The live listeners; those destroyed with their scene are dropped.
	/// </summary>
	private static IOptions[] Listeners() {
		listeners.RemoveAll(l => l is Object && (Object)l == null);
		return listeners.ToArray();
	}
}
