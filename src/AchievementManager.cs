/*
 * Unlocks CloudOnce achievements, either at once when an activator calls OnActivatorEnter or
 * through a puzzle routine chosen in Awake. Awake turns the component off and, for Level2Mayan and
 * Level11Shaolin, stores a routine in update and fetches the main camera's Camera3D. Trigger
 * contact with layer 9 turns Update on and off, but only while a routine is stored. Each routine
 * watches the camera's normalPosition and, once its condition holds, unlocks and clears update so
 * it stops running.
 */
using UnityEngine;
using System;
using CloudOnce;

public class AchievementManager : MonoBehaviour, IActivable {

	public enum Achievement {
		None = -1, Tutorial, LevelTime, LevelDeath, LevelPrize, Ending, Level2Mayan,
		Level4Eagle, Level7Elf, Level8Boulder, Level9Druid, Level10Boat,
		Level11Shaolin, LevelGold
	}
	public Achievement achievement = Achievement.None;
	/// <summary>
	/// Routine run by Update; null means there is no puzzle or it is already solved.
	/// </summary>
	private System.Action update;
	public float unlockTime = 5.0f;
	private Camera3D cam;
	private float timer;
	[HeaderAttribute("Level11Shaolin")]
	public Rock rock;
	public AnimationCurve rockSpeed;
	private float currentPos = 5.0f;
	public Animator ramaAnimator;
	public GameObject onUnlockObject;
	/// <summary>
	/// Absolute rock x last read while the player was inactive; serves as the target and as a speed
	/// scale.
	/// </summary>
	private float endPos;
	private bool unlocking;

	/// <summary>
	/// Each case checks IsUnlocked first so an earned achievement is not unlocked again; None
	/// returns before the print.
	/// </summary>
	public static void UnlockAchievement(Achievement a) {
		if (a == Achievement.None) return;

		switch (a) {
			case Achievement.Tutorial:
				if (!Achievements.Tutorial.IsUnlocked) {
					Achievements.Tutorial.Unlock();
				}
				break;
			case Achievement.LevelTime:
				if (!Achievements.LevelTime.IsUnlocked) {
					Achievements.LevelTime.Unlock();
				}
				break;
			case Achievement.LevelDeath:
				if (!Achievements.LevelDeath.IsUnlocked) {
					Achievements.LevelDeath.Unlock();
				}
				break;
			case Achievement.LevelPrize:
				if (!Achievements.LevelPrize.IsUnlocked) {
					Achievements.LevelPrize.Unlock();
				}
				break;
			case Achievement.Ending:
				if (!Achievements.Ending.IsUnlocked) {
					Achievements.Ending.Unlock();
				}
				break;
			case Achievement.Level2Mayan:
				if (!Achievements.Level2Mayan.IsUnlocked) {
					Achievements.Level2Mayan.Unlock();
				}
				break;
			case Achievement.Level4Eagle:
				if (!Achievements.Level4Eagle.IsUnlocked) {
					Achievements.Level4Eagle.Unlock();
				}
				break;
			case Achievement.Level7Elf:
				if (!Achievements.Level7Elf.IsUnlocked) {
					Achievements.Level7Elf.Unlock();
				}
				break;
			case Achievement.Level8Boulder:
				if (!Achievements.Level8Boulder.IsUnlocked) {
					Achievements.Level8Boulder.Unlock();
				}
				break;
			case Achievement.Level9Druid:
				if (!Achievements.Level9Druid.IsUnlocked) {
					Achievements.Level9Druid.Unlock();
				}
				break;
			case Achievement.Level10Boat:
				if (!Achievements.Level10Boat.IsUnlocked) {
					Achievements.Level10Boat.Unlock();
				}
				break;
			case Achievement.Level11Shaolin:
				if (!Achievements.Level11Shaolin.IsUnlocked) {
					Achievements.Level11Shaolin.Unlock();
				}
				break;
			case Achievement.LevelGold:
				if (!Achievements.LevelGold.IsUnlocked) {
					Achievements.LevelGold.Unlock();
				}
				break;
		}
		print("UnlockAchievement " + a);
	}
	
	public void Awake() {
		enabled = false;
		switch (achievement) {
			case Achievement.Level2Mayan:
				update = Level2MayanUpdate;
				cam = Camera.main.GetComponent<Camera3D>();
				break;
			case Achievement.Level11Shaolin:
				update = Level11ShaolinUpdate;
				cam = Camera.main.GetComponent<Camera3D>();
				break;
		}
	}

	void Update() {
		if (update != null) update();
	}

	void OnTriggerEnter(Collider c) {
		if (c.gameObject.layer == 9) {
			if (update != null) enabled = true;
		}
	}
	
	void OnTriggerExit(Collider c) {
		if (c.gameObject.layer == 9) {
			if (update != null) enabled = false;
		}
	}

	public void OnActivatorEnter() {
		UnlockAchievement(achievement);
	}

	public void OnActivatorRestart() {
	}

	private void Level2MayanUpdate() {
		// Timer counts seconds with camera y at 0.6 or more and resets below it; since the check
		// precedes adding deltaTime, the unlock lands on the first frame past two seconds.
		if (cam.normalPosition.y >= 0.6f) {
			if (timer >= 2.0f) {
				UnlockAchievement(achievement);
				update = null;
			}
			timer += Time.deltaTime;
		} else {
			timer = 0;
		}
	}

	private void Level11ShaolinUpdate() {
		Vector3 xPos = rock.transform.localPosition;
		if (PlayerDot.instance.enabled) {
			// Needs camera x at -0.4 or less, y at 0.4 or more, a push of 0.9 or more and input at
			// 1 or less; both OnTriggerExit messages go out before hiding the rock so neither side
			// keeps the contact.
			if (!unlocking && cam.normalPosition.x <= -0.4f && cam.normalPosition.y >= 0.4f && endPos >= 0.9f && currentPos <= 1.0f) {
				rock.BroadcastMessage("OnTriggerExit",PlayerDot.instance.capsule,SendMessageOptions.DontRequireReceiver);
				PlayerDot.instance.BroadcastMessage("OnTriggerExit",rock.pushArea.GetComponent<Collider>(),SendMessageOptions.DontRequireReceiver);
				rock.gameObject.SetActive(false);
				unlocking = true;
				onUnlockObject.SetActive(true);
				Invoke("Unlock",unlockTime);
			}
			// Input eases toward 2 at 0.2 times endPos per frame, so endPos 0.5 moves it 10% of
			// the way; once unlocking with endPos 0.9 or more it eases back toward 5.
			if (!onUnlockObject.activeSelf || endPos < 0.9f) {
				currentPos = Mathf.Lerp(currentPos, 2.0f, 0.2f * endPos);
			} else {
				currentPos = Mathf.Lerp(currentPos, 5.0f, 0.1f);
			}
			xPos.x = rockSpeed.Evaluate(currentPos);
			// Reaching endPos adds 2 times (1 - endPos) to the input, for example 0.2 when endPos
			// is 0.9.
			if (!unlocking && xPos.x >= endPos) {
				currentPos += Mathf.Lerp(2.0f,0.0f,endPos);
			}
			currentPos = Mathf.Clamp(currentPos,-1.0f,5.0f);
		} else if (!unlocking) {
			currentPos = xPos.x;
			endPos = Mathf.Abs(currentPos);
		}
		rock.transform.localPosition = xPos;
		ramaAnimator.SetFloat("Charge",xPos.x);
	}

	/// <summary>
	/// Invoked by name, so renaming it breaks the delayed unlock.
	/// </summary>
	private void Unlock() {
		UnlockAchievement(achievement);
		update = null;
	}

}
