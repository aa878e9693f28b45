using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The loading screen of a scene. Listeners hear OnLoadStart when a load is asked for and
/// OnLoadEnd once the new scene runs. The list outlives scene changes; listeners destroyed with
/// their scene are dropped.
/// </summary>
public class LoadingScreen : MonoBehaviour {
	public static LoadingScreen instance;
	/// <summary>
	/// False from the start of a scene (or of a load) until OnLoadEnd has been sent.
	/// </summary>
	public static bool hasLoaded;

	private static List<ILoadingScreen> listeners = new List<ILoadingScreen>();

	public static void AddLoadingScreenListener(ILoadingScreen listener) {
		if (!listeners.Contains(listener)) {
			listeners.Add(listener);
		}
	}

	void Awake() {
		instance = this;
		hasLoaded = false;
	}

	IEnumerator Start() {
		// Ends after the first frame of the scene, where a continued level is put back in place
		// (LevelController, at its end), and after the physics step that follows, so the triggers
		// entered there still count as loading (SaveLevel).
		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();
		hasLoaded = true;
		foreach (ILoadingScreen listener in Listeners()) {
			listener.OnLoadEnd();
		}
	}

	public void LoadLevel(string level) {
		OnLoadStart();
		InterScene.LoadLevel(level);
	}

	public void LoadLevel(int levelIndex) {
		OnLoadStart();
		InterScene.LoadLevel(levelIndex);
	}

	private void OnLoadStart() {
		hasLoaded = false;
		foreach (ILoadingScreen listener in Listeners()) {
			listener.OnLoadStart();
		}
	}

	/// <summary>
	/// The live listeners, in the order they were added.
	/// </summary>
	private static ILoadingScreen[] Listeners() {
		listeners.RemoveAll(l => l is Object && (Object)l == null);
		return listeners.ToArray();
	}
}
