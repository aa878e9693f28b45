using UnityEngine;

/// <summary>
/// Game-wide state and the saved settings. The prefs calls go straight to PlayerPrefs under the
/// keys given, so the scripts that read PlayerPrefs directly see the same values. A checkpoint
/// save is kept per level under "Level&lt;n&gt;" plus a "Save" suffix.
/// </summary>
public static class GlobalConfig {
	public static bool paused;
	/// <summary>
	/// Asks the next level loaded to resume from its checkpoint save.
	/// </summary>
	public static bool continueLevel;

	private const string KEY_SAVE = "Save";
	private const string KEY_SAVE_PART = "SavePart";
	private const string KEY_SAVE_TIME = "SaveTime";
	private const string KEY_SAVE_DEATHS = "SaveDeaths";
	private const string KEY_SAVE_ITEMS = "SaveItems";
	private const string KEY_LAST_POS = "LastPos";
	private const string KEY_FPS = "FPS";
	private const string KEY_ASK_HUD = "AskHUD";
	private const string KEY_HUD = "HUD";
	private const string KEY_SHOWN_PERSPECTIVE = "ShownPerspective";
	private const string KEY_SELECTED_MODEL = "SelectedModel";

	public struct SavedLevelData {
		/// <summary>
		/// 0 when there is no save.
		/// </summary>
		public int level;
		public int part;
		public float time;
		public int deaths;
		public bool[] items;
	}

	private static bool prefsReady;

	/// <summary>
	/// Readies ZPlayerPrefs once, before its first use, with an empty password and salt.
	/// </summary>
	public static void InitPrefs() {
		if (prefsReady) {
			return;
		}
		prefsReady = true;
		ZPlayerPrefs.Initialize(string.Empty, string.Empty);
	}

	#region PlayerPrefs
	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static float GetFloat(string key, float defaultValue) {
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static int GetInt(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetFloat(string key, float value) {
		PlayerPrefs.SetFloat(key, value);
	}

	public static void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(key, value);
	}

	public static void DeleteKey(string key) {
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save() {
		PlayerPrefs.Save();
	}
	#endregion

	#region Checkpoint save
	/// <summary>
	/// Keeps where a level was left: its part, time, deaths and the prizes found (as "1" and "0").
	/// </summary>
	public static void SaveLevel(int level, int part, float time, int deaths, bool[] items) {
		string key = "Level" + level;
		string found = "";
		for (int i = 0; i < items.Length; i++) {
			found += items[i] ? "1" : "0";
		}
		PlayerPrefs.SetInt(key + KEY_SAVE, level);
		PlayerPrefs.SetInt(key + KEY_SAVE_PART, part);
		PlayerPrefs.SetFloat(key + KEY_SAVE_TIME, time);
		PlayerPrefs.SetInt(key + KEY_SAVE_DEATHS, deaths);
		PlayerPrefs.SetString(key + KEY_SAVE_ITEMS, found);
		PlayerPrefs.Save();
	}

	public static SavedLevelData SavedLevel(int level) {
		string key = "Level" + level;
		SavedLevelData data = new SavedLevelData();
		data.items = new bool[0];
		if (!PlayerPrefs.HasKey(key + KEY_SAVE)) {
			return data;
		}
		data.level = PlayerPrefs.GetInt(key + KEY_SAVE, 0);
		data.part = PlayerPrefs.GetInt(key + KEY_SAVE_PART, 0);
		data.time = PlayerPrefs.GetFloat(key + KEY_SAVE_TIME, 0);
		data.deaths = PlayerPrefs.GetInt(key + KEY_SAVE_DEATHS, 0);
		string found = PlayerPrefs.GetString(key + KEY_SAVE_ITEMS, "");
		data.items = new bool[found.Length];
		for (int i = 0; i < found.Length; i++) {
			data.items[i] = found[i] == '1';
		}
		return data;
	}

	public static void RemoveSavedLevel(int level) {
		RemoveSavedLevel("Level" + level);
	}

	/// <summary>
	/// levelName is the scene's name, such as "Level3".
	/// </summary>
	public static void RemoveSavedLevel(string levelName) {
		PlayerPrefs.DeleteKey(levelName + KEY_SAVE);
		PlayerPrefs.DeleteKey(levelName + KEY_SAVE_PART);
		PlayerPrefs.DeleteKey(levelName + KEY_SAVE_TIME);
		PlayerPrefs.DeleteKey(levelName + KEY_SAVE_DEATHS);
		PlayerPrefs.DeleteKey(levelName + KEY_SAVE_ITEMS);
		PlayerPrefs.Save();
	}
	#endregion

	#region Settings
	/// <summary>
	/// The level selector's position, 0 to 3.
	/// </summary>
	public static void SaveLastPos(int pos) {
		PlayerPrefs.SetInt(KEY_LAST_POS, pos);
		PlayerPrefs.Save();
	}

	public static int LastPos() {
		return PlayerPrefs.GetInt(KEY_LAST_POS, 0);
	}

	public static void SaveFPS(bool display) {
		PlayerPrefsX.SetBool(KEY_FPS, display);
		PlayerPrefs.Save();
	}

	public static bool DisplayFPS() {
		return PlayerPrefsX.GetBool(KEY_FPS);
	}

	/// <summary>
	/// Whether to ask about the on-screen buttons; asked until answered.
	/// </summary>
	public static void SaveAskHUD(bool ask) {
		PlayerPrefsX.SetBool(KEY_ASK_HUD, ask);
		PlayerPrefs.Save();
	}

	public static bool AskHUD() {
		return PlayerPrefsX.GetBool(KEY_ASK_HUD, true);
	}

	/// <summary>
	/// The answer: whether the on-screen buttons show.
	/// </summary>
	public static void SaveHUD(bool show) {
		PlayerPrefsX.SetBool(KEY_HUD, show);
		PlayerPrefs.Save();
	}

	public static bool HUD() {
		return PlayerPrefsX.GetBool(KEY_HUD);
	}

	public static void SaveShownPerspective(bool shown) {
		PlayerPrefsX.SetBool(KEY_SHOWN_PERSPECTIVE, shown);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Whether the perspective tutorial has been seen; false until SaveShownPerspective(true).
	/// </summary>
	public static bool ShownPerspective() {
		return PlayerPrefsX.GetBool(KEY_SHOWN_PERSPECTIVE);
	}

	/// <summary>
	/// The character model chosen, 0 by default.
	/// </summary>
	public static int SelectedModel() {
		return PlayerPrefs.GetInt(KEY_SELECTED_MODEL, 0);
	}
	#endregion

	public static bool IsPc() {
		switch (Application.platform) {
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.LinuxPlayer:
		case RuntimePlatform.LinuxEditor:
			return true;
		}
		return false;
	}
}
