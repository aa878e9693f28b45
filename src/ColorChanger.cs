/*
 * Turns three materials white on Awake and restores their stored colors five seconds later. It
 * restores them again on destroy, so the materials never stay white after this object is gone.
 */
using UnityEngine;

public class ColorChanger : MonoBehaviour {
	public Material neutral, positive, negative;

	private Color originalNeutral, originalPositive, originalNegative;

	void Awake () {
		originalNeutral = neutral.color;
		originalPositive = positive.color;
		originalNegative = negative.color;

		// The originals must be read before this line, because all three are overwritten with
		// white here.
		neutral.color = positive.color = negative.color = Color.white;
		Invoke("Change", 5.0f);
	}
	
	void Update () {
	}

	public void Change () {
		neutral.color = originalNeutral;
		positive.color = originalPositive;
		negative.color = originalNegative;
	}
	
	public void StartChange(MagnetController.Command c) {
	}

	void OnDestroy() {
		neutral.color = originalNeutral;
		positive.color = originalPositive;
		negative.color = originalNegative;
	}
}
