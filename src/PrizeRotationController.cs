/*
 * Shows a prize up close in a paused game and lets the player spin it by dragging. One copy with
 * isInstance set becomes the shared instance, and other copies forward OnShowPrize to it.
 * EnableController freezes time and reparents the prize under this object, and Update then grows
 * and moves it toward prizePosition using unscaled time. DisableController restores time, parent
 * and angle, and a coroutine eases the prize back.
 */
using UnityEngine;
using System.Collections;

public class PrizeRotationController : MonoBehaviour {
    private static PrizeRotationController instance;
    public Transform prizePosition;
    public bool isInstance;
    [Range(0,1)]
	public float rotationSensibility = 1f;
    public OptionsGUI.GameObjectArray[] prizes;
    public UIPlayTween tweener;
	public float prizeSize = 5f;

	private float time;
    /// <summary>
    /// -100 marks that no finger is tracked; only the first touching finger rotates the prize.
    /// </summary>
    private int id = -100;
    private Vector2 pressPosition;
	private GameObject prize;
	private Transform originalParent;
	private Vector3 originalAngle;
	private Vector3 originalPosition;
	private Vector3 originalScale;
    private float prevTimeScale;

	void Awake() {
        if (isInstance)
        {
            instance = this;
            transform.parent.gameObject.SetActive(false);
        }

		this.enabled = false;
	}

	void Update() {
        foreach (Touch t in Input.touches) {
			if (id != -100 && id != t.fingerId)
				continue;
			
			switch (t.phase) {
				case TouchPhase.Began: id = t.fingerId; pressPosition = t.position; break;

		      	case TouchPhase.Moved:
					Vector2 pos = t.position;
					Vector2 delta = (pos - pressPosition);
		        	pressPosition = pos;

		        	// A drag across the full screen height turns the prize 180 degrees about world
		        	// X; a smaller rotationSensibility means more turn, so 0.5 gives 180 degrees
		        	// for half the height.
		        	prize.transform.Rotate((delta.y / (Screen.height * rotationSensibility)) * 180, (-delta.x / (Screen.width * rotationSensibility)) * 180, 0, Space.World);
		        	break;

		    	case TouchPhase.Canceled: case TouchPhase.Ended: id = -100; break;
		    	default: break;
		    }
		}

		// Unscaled time keeps the animation running while timeScale is 0; time reaches 1 after 0.5
		// s.
		time = Mathf.Clamp01(time + Time.unscaledDeltaTime * 2);
		prize.transform.position = Vector3.Lerp(
			originalParent.TransformPoint(originalPosition) , 
			prizePosition.position,
			time
		);
        // The original scale is mapped through the old parent into this object's space, so the
        // prize keeps its size at time 0 and reaches prizeSize times it at time 1.
        Vector3 endScale = transform.InverseTransformVector(originalParent.TransformVector(originalScale));
        prize.transform.localScale = Vector3.Lerp(endScale, endScale * prizeSize, time);
	}

    public void EnableController(GameObject p) {
        IngameGUI.OnTreasureOpen();
        prevTimeScale = Time.timeScale;
        Time.timeScale = 0;
		prize = p;
		originalParent = prize.transform.parent;
		originalPosition = prize.transform.localPosition;
		originalScale = prize.transform.localScale;
		prize.transform.parent = gameObject.transform;
		// Read after reparenting, so the angle is relative to this object; DisableController must
		// restore it before switching the parent back.
		originalAngle = prize.transform.localEulerAngles;

		UIButton b = prize.GetComponent<UIButton>();
		if (b != null) {
			b.isEnabled = false;
            prize.BroadcastMessage("To", SendMessageOptions.DontRequireReceiver);
		}
		
		this.enabled = true;
		time = 0;
	}

	public void DisableController() {
        IngameGUI.OnTreasureClose();
        Time.timeScale = prevTimeScale;
		prize.transform.localEulerAngles = originalAngle;
		prize.transform.parent = originalParent;
        // Coroutines keep running after enabled is set false, so the return still plays; it eases
        // position and scale back over 0.25 s.
        StartCoroutine (ReturnToPosition());
        this.enabled = false;
		UIButton b = prize.GetComponent<UIButton>();
		if (b != null) {
			b.isEnabled = true;
            prize.BroadcastMessage("From", SendMessageOptions.DontRequireReceiver);
        }
	}

    IEnumerator ReturnToPosition() {
        Transform t = prize.transform;
        Vector3 endPos = originalPosition;
        Vector3 startPos = t.localPosition;
       
        Vector3 endScale = originalScale;
        Vector3 startScale = t.localScale;

        float returnTime = 1;
        while (returnTime > 0) {
            yield return new WaitForEndOfFrame();
            returnTime = Mathf.Clamp01(returnTime - Time.unscaledDeltaTime * 4);

            t.localPosition = Vector3.Lerp(endPos, startPos, returnTime);
            t.localScale = Vector3.Lerp(endScale, startScale, returnTime);
        }

        if(isInstance)
        tweener.Play(false);
    }

    public void OnShowPrize(int level, int prize) {
        if (!isInstance)
        {
            instance.OnShowPrize(level, prize);
        }
        else {
            tweener.Play(true);
            EnableController(prizes[level].gameObjects[prize]);
        }
    }

	public static void ShowPrize(int level, int prize) {
        if (instance != null)
        {
            instance.OnShowPrize(level, prize);
        }
	}
}
