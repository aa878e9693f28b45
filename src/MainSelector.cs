using UnityEngine;

/// <summary>
/// The level selector's menu: opens the stats summary and takes its buttons back when it closes.
/// </summary>
public class MainSelector : MonoBehaviour, ILoadingScreen {
	/// <summary>
	/// Set by a level left for the level selector: the main menu opens on the selector, without
	/// the intro turn. It lasts until the main menu loads something else.
	/// </summary>
	public static bool loadLevelSelector;

	public UIPlayTween selectorTween;
	public NewExtrasStats stats;

	void Awake() {
		LoadingScreen.AddLoadingScreenListener(this);
	}

	public void ShowStats() {
		selectorTween.Play(false);
		stats.ShowStats(this);
	}

	public void CloseStats() {
		selectorTween.Play(true);
	}

	public void OnLoadStart() {
		loadLevelSelector = false;
	}

	public void OnLoadEnd() {
	}
}
