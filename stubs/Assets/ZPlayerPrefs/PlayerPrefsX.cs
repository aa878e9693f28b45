// Stand-in of PlayerPrefsX (add-on): booleans kept through PlayerPrefs as 1 or 0.
using UnityEngine;

public static class PlayerPrefsX {
    public static bool SetBool(string name, bool value) {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        return true;
    }

    public static bool GetBool(string name, bool defaultValue = false) {
        return PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : defaultValue;
    }
}
