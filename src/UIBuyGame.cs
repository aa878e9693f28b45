using UnityEngine;

/// <summary>
/// The screen that offers a locked level through a rewarded ad (UIUnlockLevel) or the full game
/// purchase; either one hides it and runs what waited for the level.
/// </summary>
public class UIBuyGame : MonoBehaviour {
	public static UIBuyGame instance;
	public static int currentLevel;

	public UIPlayTween tweener;

	private EventDelegate onDone;
	private bool showing;

	void Awake() {
		instance = this;
	}

	void Update() {
		// The store answers on its own time, so the purchase is polled while the screen shows.
		if (showing && BuyGame.instance.WasPurchased()) {
			HideShowScreen(true);
		}
	}

	public void ShowBuyScreen(int level, EventDelegate ed) {
		currentLevel = level;
		onDone = ed;
		showing = true;
		tweener.Play(true);
	}

	public void BuyCompleteGame() {
		BuyGame.instance.BuyCompleteGame();
	}

	/// <summary>
	/// Hides the screen; done runs what waited for the level (false when the player closes it).
	/// </summary>
	public void HideShowScreen(bool done) {
		if (!showing) {
			return;
		}
		showing = false;
		tweener.Play(false);
		if (done && onDone != null) {
			onDone.Execute();
		}
		onDone = null;
	}
}
