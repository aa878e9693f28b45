/*
 * Plays the entry rotation of a swipe-rotated menu after loading, starting from one of four
 * quarter-turn positions. The position comes from the saved last position or, when
 * LevelSelectorContinue holds a level, from that level's group, which is also saved. RotateOut
 * plays the same tween backwards, and swiping stays disabled until OnFinishRotate is called.
 */
using UnityEngine;

public class FirstTimeSwipe : MonoBehaviour, ILoadingScreen {
	private UIPlayTween tweener;
	private TweenRotation tweenerRotation;
	private RotateOnSwipe rotator;

	void Awake () {
		rotator = GetComponent<RotateOnSwipe> ();
		tweener = GetComponent<UIPlayTween> ();
		tweenerRotation = GetComponent<TweenRotation> ();
		LoadingScreen.AddLoadingScreenListener (this);
	}

	#region ILoadingScreen implementation
	public void OnLoadEnd() {
		if (MainSelector.loadLevelSelector) {
			return;
		}
		// The saved position is capped at 3 so the angle stays within the four quarter turns.
		int lastPos = Mathf.Min(GlobalConfig.LastPos(), 3);
		int currentLevel = LevelSelectorContinue.currentLevel;
		if(currentLevel != -1) {
			if (currentLevel < 6) {
				lastPos = 0;
			} else if (currentLevel < 10) {
				lastPos = 1;
			} else if (currentLevel < 14) {
				lastPos = 2;
			} else {
				lastPos = 3;
			}
			GlobalConfig.SaveLastPos(lastPos);
		}
		float newRot = 90 * lastPos;
		Vector3 rot = transform.eulerAngles;
		// The tween spans 315 degrees, e.g. position 2 gives 180, so it runs from 135 to -180.
		rot.z = newRot - 45;
		tweenerRotation.from = rot;
		rot.z = rot.z - 315f;
		tweenerRotation.to = rot;
		tweener.Play (true);
		rotator.disableSwipe = true;
	}
	
	public void RotateOut() {
		int lastPos = Mathf.Min(GlobalConfig.LastPos(), 3);
		float newRot = 90 * lastPos;
		Vector3 rot = transform.eulerAngles;
		rot.z = newRot - 45;
		tweenerRotation.from = rot;
		rot.z = rot.z - 315f;
		tweenerRotation.to = rot;
		tweener.Play(false);
		rotator.disableSwipe = true;
	}

	public void OnFinishRotate() {
		rotator.disableSwipe = false;
	}
	
	public void OnLoadStart() {}
	#endregion
}
