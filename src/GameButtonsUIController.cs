using UnityEngine;

/// <summary>
/// The on-screen control buttons. While enabled with the HUD option on, touches on the buttons
/// give the player's input in place of the touch gestures that PlayerController reads.
/// </summary>
public class GameButtonsUIController : MonoBehaviour {
	public static bool showing;

	public static float horizontal;
	public static bool jump;
	public static bool crouch;
	public static bool grab;

	// Button areas in fractions of the screen, from the bottom left corner.
	public Rect leftButton = new Rect(0f, 0f, 0.15f, 0.25f);
	public Rect rightButton = new Rect(0.15f, 0f, 0.15f, 0.25f);
	public Rect grabButton = new Rect(0.55f, 0f, 0.15f, 0.25f);
	public Rect rollButton = new Rect(0.7f, 0f, 0.15f, 0.25f);
	public Rect jumpButton = new Rect(0.85f, 0f, 0.15f, 0.25f);

	void OnEnable() {
		showing = GlobalConfig.HUD();
	}

	void OnDisable() {
		showing = false;
		Clear();
	}

	void Update() {
		Clear();
		if (!showing) {
			return;
		}
		foreach (Touch t in Input.touches) {
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				continue;
			}
			Vector2 pos = new Vector2(t.position.x / Screen.width, t.position.y / Screen.height);
			if (leftButton.Contains(pos)) {
				horizontal -= 1;
			} else if (rightButton.Contains(pos)) {
				horizontal += 1;
			} else if (grabButton.Contains(pos)) {
				grab = true;
			} else if (rollButton.Contains(pos)) {
				crouch = true;
			} else if (jumpButton.Contains(pos) && t.phase == TouchPhase.Began) {
				// Only the press jumps; holding the button does not jump again.
				jump = true;
			}
		}
		horizontal = Mathf.Clamp(horizontal, -1, 1);
	}

	static void Clear() {
		horizontal = 0;
		jump = crouch = grab = false;
	}
}
