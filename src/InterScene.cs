using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Carries the scene to load next through the loading scene (build index 1), by name or by build
/// index, and loads it from there. It lives only for that trip.
/// </summary>
public class InterScene : MonoBehaviour {
	public const int LOADING_SCENE = 1;

	public static InterScene instance;

	public bool useName;
	public new string name;
	public int index;

	public static void LoadLevel(string level) {
		Create().SetLevel(true, level, -1);
	}

	public static void LoadLevel(int levelIndex) {
		Create().SetLevel(false, null, levelIndex);
	}

	private static InterScene Create() {
		GameObject go = new GameObject("InterScene");
		DontDestroyOnLoad(go);
		return go.AddComponent<InterScene>();
	}

	private void SetLevel(bool useName, string name, int index) {
		this.useName = useName;
		this.name = name;
		this.index = index;
		instance = this;
		SceneManager.LoadScene(LOADING_SCENE);
	}

	private IEnumerator Start() {
		// The loading scene comes in on a later frame than the one that asked for it.
		while (SceneManager.GetActiveScene().buildIndex != LOADING_SCENE) {
			yield return null;
		}
		if (useName) {
			yield return SceneManager.LoadSceneAsync(name);
		} else {
			yield return SceneManager.LoadSceneAsync(index);
		}
		if (instance == this) {
			instance = null;
		}
		Destroy(gameObject);
	}
}
