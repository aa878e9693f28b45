/*
 * Disables the UIButton on the same object when the boolean pref named by cutsceneName is true,
 * which is also the result when that pref has never been set.
 */
using UnityEngine;

public class CutsceneButtonEnabler : MonoBehaviour {
    public string cutsceneName;

	void Awake () {
        if (PlayerPrefsX.GetBool(cutsceneName, true))
        {
            UIButton button = GetComponent<UIButton>();
            if (button != null)
            {
                button.isEnabled = false;
            }
        }
	}
}
