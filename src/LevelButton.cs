using UnityEngine;

/// <summary>
/// A level on the selector's map. A click sends the selector to the level; once the road to it is
/// ready the selector checks whether the level is open, and loads it through WaitOneSecond.
/// </summary>
public class LevelButton : MonoBehaviour {
	public int levelNameNumber;
	public string levelName;
	public LevelSelectorContinue selector;
	public float roadTime = 1f;

	/// <summary>
	/// Sent by NGUI when the button is clicked.
	/// </summary>
	public void OnClick() {
		// Only one level is chosen at a time.
		if (LevelSelectorContinue.currentLevel != -1) {
			return;
		}
		selector.OnButtonClicked(levelNameNumber);
		Invoke("RoadReady", roadTime);
	}

	void RoadReady() {
		selector.OnRatateEnd();
	}

	public void WaitOneSecond() {
		Invoke("LoadLevel", 1);
	}

	void LoadLevel() {
		LoadingScreen.instance.LoadLevel(levelName);
	}
}
