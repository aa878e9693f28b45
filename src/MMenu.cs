using UnityEngine;

/// <summary>
/// The main menu's buttons. On the first visit the perspective tutorial plays before them; the
/// stats screen hands them back when it closes.
/// </summary>
public class MMenu : MonoBehaviour {
	public UIPlayTween menuTween;
	public PerspectiveTutorial tutorial;

	void Start() {
		if (!GlobalConfig.ShownPerspective()) {
			menuTween.Play(false);
			tutorial.StartTutorial(this);
		}
	}

	public void CloseStats() {
		menuTween.Play(true);
	}

	public void OnTutorialEnd() {
		menuTween.Play(true);
	}
}
