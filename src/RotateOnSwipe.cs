using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the level selector a quarter turn, one chapter, on a sideways swipe, and tells the
/// IRotable scripts on the listed objects which way it turned.
/// </summary>
public class RotateOnSwipe : MonoBehaviour {
	public bool disableSwipe;
	public GameObject[] rotables;
	// A swipe is a touch that moves this far sideways, in screen widths.
	public float swipeDistance = 0.1f;
	public float rotationTime = 0.5f;

	private List<IRotable> rotableScripts = new List<IRotable>();
	private Dictionary<int, Vector2> touchStart = new Dictionary<int, Vector2>();
	private List<int> swiped = new List<int>();
	private Quaternion target;
	private bool rotating;

	void Awake() {
		// The wheel starts on the chapter FirstTimeSwipe turns it to.
		int pos = Mathf.Min(GlobalConfig.LastPos(), 3);
		// Back from a level FirstTimeSwipe doesn't turn it: it stands there at once.
		if (MainSelector.loadLevelSelector) transform.localRotation = Quaternion.Euler(0, 0, 90 * pos);
		foreach (GameObject o in rotables) {
			foreach (IRotable r in o.GetComponents<IRotable>()) {
				rotableScripts.Add(r);
				r.Init(pos);
			}
		}
	}

	void Update() {
		if (rotating) {
			transform.localRotation = Quaternion.RotateTowards(transform.localRotation, target, 90f / rotationTime * Time.deltaTime);
			rotating = transform.localRotation != target;
			return;
		}

		foreach (Touch t in Input.touches) {
			int id = t.fingerId;
			if (t.phase == TouchPhase.Began || !touchStart.ContainsKey(id)) {
				touchStart[id] = t.position;
				swiped.Remove(id);
			}
			float dx = t.position.x - touchStart[id].x;
			// One turn per swipe; the finger must lift before it turns the selector again.
			bool swipe = !disableSwipe && !swiped.Contains(id) && Mathf.Abs(dx) >= swipeDistance * Screen.width;
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				touchStart.Remove(id);
				swiped.Remove(id);
			} else if (swipe) {
				swiped.Add(id);
			}
			if (swipe) {
				if (dx > 0) {
					RotateRight();
				} else {
					RotateLeft();
				}
				break;
			}
		}
	}

	void RotateRight() {
		Turn(90);
		foreach (IRotable r in rotableScripts) {
			r.RotateRight();
		}
	}

	void RotateLeft() {
		Turn(-90);
		foreach (IRotable r in rotableScripts) {
			r.RotateLeft();
		}
	}

	void Turn(float angle) {
		target = transform.localRotation * Quaternion.Euler(0, 0, angle);
		rotating = true;
	}
}
