// Stand-in of ZPlayerPrefs (add-on): the encrypted prefs, here kept plainly through PlayerPrefs under the keys given.
using UnityEngine;

public static class ZPlayerPrefs {
    public static void Initialize(string newPassword, string newSalt) { }

    public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }

    public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
}
