/*
 * Drives the in-level menu through a small state machine (Playing, Paused, Options, Photo, Goal),
 * and each method acts only from the state it expects. Pausing sets Time.timeScale to 0 and
 * GlobalConfig.paused, while resuming and level loads set the static unPause flag, which the next
 * LateUpdate turns into clearing paused. Restart, exit and main-menu requests go through
 * DisplayAlert, which may ask for confirmation, and the confirmation in OnClickYes loads the scene
 * after a short delay.
 */
using UnityEngine;
using System.Collections;
using CloudOnce;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class IngameGUI : MonoBehaviour, ILoadingScreen, IAlertYesNo {
	public UIPlayTween tweenOpener;
	public UIPlayTween tweenMenu;
	public UIPlayTween tweenBackground;
	public UIPlayTween tweenGameButtonsOpen;
	public UIPlayTween tweenGameButtonsClose;
	public LevelGoalStats levelStats;
	public UIPlayTween optionsTween;
	
	public UIPlayTween hideOnAlert;
	public AlertYesNo alert;
	
	enum MenuState {
		Playing, Paused, Options, Goal, Photo
	};

	private static IngameGUI instance;
	private MenuState state;
	private static bool unPause = false;
	private AlertYesNo.Alert alertDisplayed;
	
	void Awake() {
		instance = this;
		LoadingScreen.AddLoadingScreenListener (this);
	}
	
	void LateUpdate() {
		// Clearing paused one LateUpdate after the flag is set, instead of immediately, lets other
		// components still see the game as paused during the frame where it is resumed.
		if (unPause) {
			GlobalConfig.paused = false;
			unPause = false;
		}
	}
	
	public void OnLevelGoal() {
		// Hides whichever menu is open, then freezes time and shows the goal stats; a second call
		// in Goal returns early.
		switch(state) {
		case MenuState.Paused:
			tweenMenu.Play(false);
			tweenBackground.Play(false);
			break;
		case MenuState.Playing:
			tweenOpener.Play(false);
			break;
		case MenuState.Goal:
			return;
		}
		state = MenuState.Goal;
		Time.timeScale = 0;
		if(GameButtonsUIController.showing) {
			tweenGameButtonsClose.Play(true);
		}
		levelStats.InitStats();
	}

	private IEnumerator LoadLevel (float delay, string level) {
		yield return new WaitForSeconds (delay);
		LoadingScreen.instance.LoadLevel (level);
		unPause = true;
	}
	
	private IEnumerator LoadLevel (float delay, int levelIndex) {
		yield return new WaitForSeconds (delay);
		LoadingScreen.instance.LoadLevel (levelIndex);
		unPause = true;
	}
	
	public void PauseGame() {
		if (state != MenuState.Playing) {
			return;
		}
		state = MenuState.Paused;
		tweenOpener.Play (false);
		tweenMenu.Play (true);
		tweenBackground.Play (true);
		if(GameButtonsUIController.showing) {
			tweenGameButtonsClose.Play(true);
		}
		Time.timeScale = 0;
		GlobalConfig.paused = true;
		unPause = false;
	}
		
	public void ResumeGame() {
		if (state != MenuState.Paused) {
			return;
		}
		state = MenuState.Playing;
		tweenOpener.Play (true);
		tweenMenu.Play (false);
		tweenBackground.Play (false);
		Time.timeScale = 1f;
		GlobalConfig.paused = false;
		unPause = true;
		if(GameButtonsUIController.showing) {
			tweenGameButtonsOpen.Play(true);
		}
	}

	public void RestartGame() {
		int currentLevel = Utiles.GetLevelNum ();
		GlobalConfig.SavedLevelData savedData = GlobalConfig.SavedLevel (currentLevel);
		// Offers to continue only during play, outside the credits scene and when the saved
		// progress belongs to this level.
		if (state != MenuState.Goal && !(SceneManager.GetActiveScene().name.Equals ("Credits")) && savedData.level == currentLevel) {
			DisplayAlert(AlertYesNo.Alert.ContinueLevel);
		} else {
			DisplayAlert(AlertYesNo.Alert.RestartLevel);
		}
	}

	public void ExitLevel() {
		DisplayAlert(AlertYesNo.Alert.ExitLevel);
	}
	
	public void ExitLevelSelection() {
		DisplayAlert(AlertYesNo.Alert.ExitMainMenu);
	}

	public void NextLevel() {
		int current = Utiles.GetLevelNum ();
		// The next level loads only if the video for this level was fully watched or the game was
		// bought; otherwise the buy screen opens and calls NextLevel again afterwards.
		if (AdManager.WatchedCompleteVideo(current) || BuyGame.instance.WasPurchased()) {
			Time.timeScale = 1;
			StartCoroutine (LoadLevel (.3f, SceneManager.GetActiveScene().buildIndex + 1));
		} else {
			UIBuyGame.instance.ShowBuyScreen(current + 1, new EventDelegate(this, "NextLevel"));
		}
	}
	
	public void ResetPerspective() {
		AcelerometerCameraController[] cameras = Camera.main.transform.parent.GetComponentsInChildren<AcelerometerCameraController> ();
		foreach (AcelerometerCameraController camera in cameras) {
			camera.SetOriginal();
		}
	}
	
	public void HighlightPlatforms() {
		if (CameraHighlight.instance != null) {
			CameraHighlight.instance.Highlight();
		}
	}
	
	public void ShowOptions() {
		if (state != MenuState.Paused) {
			return;
		}
		state = MenuState.Options;
		tweenMenu.Play(false);
		optionsTween.Play (true);
	}
	
	public void CloseOptions() {
		if (state != MenuState.Options) {
			return;
		}
		state = MenuState.Paused;
		optionsTween.Play (false);
		tweenMenu.Play (true);
	}
	
	public void PhotoEnter() {
		if (state != MenuState.Paused) {
			return;
		}
		state = MenuState.Photo;
		tweenBackground.Play (false);
		tweenMenu.Play (false);
	}
	
	public void PhotoExit() {
		if (state != MenuState.Photo) {
			return;
		}
		state = MenuState.Paused;
		tweenBackground.Play (true);
		tweenMenu.Play (true);
	}
	
	public static void OnTreasureOpen() {
		if(instance != null && instance.tweenOpener != null) {
			instance.tweenOpener.Play(false);
		}
	}
	
	public static void OnTreasureClose() {
		if(instance != null && instance.tweenOpener != null) {
			instance.tweenOpener.Play(true);
		}
	}
	
	#region ILoadingScreen implementation
	public void OnLoadStart() {
		enabled = false;
	}
	public void OnLoadEnd() {
		enabled = true;
	}
	#endregion

	private void DisplayAlert(AlertYesNo.Alert alertType) {
		alertDisplayed = alertType;
		// After the goal no confirmation is asked: the action runs at once, or after the buy
		// screen if the game is locked; in credits it also runs at once.
		if (state == MenuState.Goal) {
			int currentLevel = Utiles.GetLevelNum ();
			if(AdManager.WatchedCompleteVideo(currentLevel) || BuyGame.instance.WasPurchased()) {
				OnClickYes ();
			} else {
				UIBuyGame.instance.ShowBuyScreen(currentLevel + 1, new EventDelegate(this, "OnClickYes"));
			}
		} else if (SceneManager.GetActiveScene().name.Equals("Credits")) {
			OnClickYes ();
		} else {
			alert.ShowAlert(alertDisplayed, this, false);
			hideOnAlert.Play (true);
		}
	}
	
	public void OnClickYes()
	{
		// Time is restored first because the delayed loads wait on scaled seconds, which never end
		// while timeScale is 0.
		Time.timeScale = 1;
		switch(alertDisplayed) {
		case AlertYesNo.Alert.ContinueLevel:
			GlobalConfig.continueLevel = true;
			OnRestart();
			break;
		case AlertYesNo.Alert.RestartLevel:
			OnRestart();
			break;
		case AlertYesNo.Alert.ExitLevel:
			MainSelector.loadLevelSelector = true;
			OnMainMenu();
			break;
		case AlertYesNo.Alert.ExitMainMenu:
			OnMainMenu();
			break;
		}
	}
	
	public void OnClickNo()
	{
		if(alertDisplayed == AlertYesNo.Alert.ContinueLevel) {
			GlobalConfig.continueLevel = false;
			// Declining to continue clears the flag and then offers a plain restart instead.
			StartCoroutine(OnCancelContinue());
		} else {
			hideOnAlert.Play (true);
		}
	}
	
	private IEnumerator OnCancelContinue() {
		// Waits in real time because Time.timeScale may be 0 while this alert is shown.
		yield return new WaitForSecondsRealtime(0.25f);
		alertDisplayed = AlertYesNo.Alert.RestartLevel;
		alert.ShowAlert(alertDisplayed, this, false);
	}
	
	private void OnMainMenu() {
		if (state == MenuState.Paused) {
			tweenMenu.Play (false);
		}
		StartCoroutine (LoadLevel (.3f, "MainMenu"));
	}
	
	private void OnRestart() {
		if (state == MenuState.Paused) {
			tweenMenu.Play (false);
		}
		// The final and credits scenes restart from Level14; any other scene reloads by its own
		// build index.
		if (SceneManager.GetActiveScene().name.Equals("Final14") || SceneManager.GetActiveScene().name.Equals("Credits")) {
			StartCoroutine (LoadLevel (.3f, "Level14"));
		} else {
			StartCoroutine (LoadLevel (.3f, SceneManager.GetActiveScene().buildIndex));
		}
	}

	private void OnApplicationPause(bool pauseStatus) {
		// Only auto-pauses a running level, so an app pause during a menu, a goal screen or
		// another frozen state changes nothing.
		if (!EndLevel.instance || !EndLevel.instance.isLevel || Time.timeScale <= 0) {
			return;
		}
		
		if (pauseStatus) {
			PauseGame();
		}
	}
}
