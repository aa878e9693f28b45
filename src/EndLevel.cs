/*
 * Tracks one level run (time against the level's par time, deaths and secret items found), shows
 * them on labels and writes best and latest results into GlobalConfig when the goal is reached.
 * Awake builds the single live instance; when final14 is set it copies the previous instance's
 * counters before destroying it, so one run spans both scenes. ReInit, ItemFound and LateUpdate
 * update the counters during play. ReachedLevelGoal runs SaveValues, then the analytics and GUI
 * goal handling, then starts a coroutine that totals saved stats over levels 1 to 14 for the
 * leaderboard and achievements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndLevel : MonoBehaviour, IRespawn, ILoadingScreen {
	public FindArea[] secretItems;
	public bool resetAllData;
	public bool final14;
	public bool isLevel = true;
	
	public UILabel time;
	public UILabel deaths;
	public UILabel prizes;
	public Color red;
	public Color green;
	public UIPlayTween showScoresContainer;
	public UIPlayTween showOpener;
	#region Static values
	public const string KEY_TIME = "T";
	public const string KEY_DEATH = "D";
	public const string KEY_ITEM = "I";
	public const string KEY_BONUS = "B";
	// Singleton
	public static EndLevel instance { get; private set; }
	// Static getters
	public static bool[] RecolectedItems { get { return instance.recolectedItems; } }
	public static float TimeElapsed { get { return instance.timeElapsed; } }
	public static int DeathCount { get { return instance.deathCount; } }
	public static string CurrentLevelName { get { return instance.currentLevelName; } }
	public static int CurrentLevel { get { return instance.currentLevel; } }
	/// <summary>
	/// Masks the live recolectedItems array in place, clearing entries already saved before this
	/// run, and returns that same array rather than a copy.
	/// </summary>
	public static bool[] RecolectedDiff {
		get {
			bool[] recolected = instance.recolectedItems, prevRecolected = instance.prevRecolectedItems;
			for (int i = 0; i < recolected.Length; i++) {
				recolected[i] &= !prevRecolected[i];
			}
			return recolected;
		}
	}
	#endregion
	
	#region Item variables
	private bool[] recolectedItems;
	private bool[] prevRecolectedItems;
	private float timeElapsed;
	private int deathCount;
	private string currentLevelName;
	private int currentLevel;
	/// <summary>
	/// Starts at the largest value so that any first finished time counts as a new best.
	/// </summary>
	private float bestTime = float.MaxValue;
	private int lessDeaths = int.MaxValue;
	#endregion
	#region Control flow
	float levelTime;
	int itemCount;
	int pickedItems;
	bool reachedLevelGoal = false;
	IngameGUI gui;
	int score;
	int bonusScore;
	bool timerOn = false;
	#endregion
	
	void Awake () {
		Resources.UnloadUnusedAssets();

		// Objects not marked as a level stay disabled: no listener, timer, singleton or respawn
		// registration.
		if (!isLevel) {
			enabled = false;
			return;
		}
		LoadingScreen.AddLoadingScreenListener (this);
		enabled = true;
		currentLevel = Utiles.GetLevelNum ();
		currentLevelName = "Level" + currentLevel;
		// Setup control variables
		int levelIndex = currentLevel - 1;
		// Config arrays are indexed from zero while level numbers start at one, so level 1 reads
		// entry 0.
		levelTime = LevelConfigs.instance.levelsTime[levelIndex];
		itemCount = LevelConfigs.instance.levelsItems[levelIndex];
		
		// Destroy existing EndLevel object
		if (instance != null) {
			// In the final scene the counters and both item arrays are copied from the previous
			// instance before it is destroyed, so time, deaths and items carry over instead of
			// starting from zero.
			if (final14) {
				timeElapsed = instance.timeElapsed;
				deathCount = instance.deathCount;
				pickedItems = instance.pickedItems;
				prevRecolectedItems = new bool[instance.prevRecolectedItems.Length];
				for (int i = 0; i < prevRecolectedItems.Length; i++) {
					prevRecolectedItems[i] = instance.prevRecolectedItems[i];
				}
				recolectedItems = new bool[instance.recolectedItems.Length];
				for (int i = 0; i < recolectedItems.Length; i++) {
					recolectedItems[i] = instance.recolectedItems[i];
				}
			}
			Destroy (instance.gameObject);
		}
		// Register singleton
		instance = this;
		gui = GetComponent<IngameGUI>();
		
		// Register Respawnable object
		Respawn.AddToRespawnList(this, 0);
		
		// End level initialization
		string key = currentLevelName + KEY_TIME;
		if (GlobalConfig.HasKey(key)) {
			bestTime = GlobalConfig.GetFloat(key, float.MaxValue);
		}
		
		key = currentLevelName + KEY_DEATH;
		lessDeaths = GlobalConfig.GetInt(key, int.MaxValue);
		
		// Without final14 the item arrays are sized from secretItems, each item gets its array
		// index as id, and an item counts as already collected if its saved key exists.
		if (!final14) {
			recolectedItems = new bool[secretItems.Length];
			prevRecolectedItems = new bool[secretItems.Length];
			string itemKey = currentLevelName + KEY_ITEM;
			int i;
			for (i = 0; i < recolectedItems.Length; i++) {
				secretItems[i].id = i;
				prevRecolectedItems[i] = GlobalConfig.HasKey(itemKey + i);
			}
		}
		
		// On a fresh level these are zero; in the final scene they show the carried-over counts.
		deaths.text = deathCount + "";
		prizes.text = pickedItems + "/" + itemCount;
		if (deathCount != 0) {
			 deaths.color = red;
		}
		if (pickedItems == itemCount) {
			prizes.color = green;
		}
	}
	
	public void LateUpdate() {
		// Shows time left against par; once over par the absolute value is shown with a minus sign
		// in red, e.g. par 60 and elapsed 65.5 give timeDiff -5.5.
		float timeDiff = levelTime - timeElapsed;
		ExtrasStats.SetTimeLabel(Mathf.Abs(timeDiff), time);
		if (timeDiff < 0) {
			time.text = "-" + time.text;
			time.color = red;
		}
		// The clock only runs after StartTimer or, in the final scene, OnLoadEnd, and stops while
		// the game is paused.
		if (!GlobalConfig.paused && timerOn) {
			timeElapsed += Time.deltaTime;
		}
	}

	/// <summary>
	/// Called by the respawn system on each respawn, so every respawn counts as a death.
	/// </summary>
	public void ReInit() {
		++deathCount;
		deaths.text = "" + deathCount;
		deaths.color = red;
		showScoresContainer.Play(true);
	}
	
	public void ReachedLevelGoal() {
		// Guards against running the save and goal handling twice for one run.
		if (reachedLevelGoal) return;
		reachedLevelGoal = true;
		
		SaveValues ();
		OnLevelGoal ();
		// The in-progress save for this level is removed once results are stored, and only then
		// are respawn listeners notified.
		GlobalConfig.RemoveSavedLevel(currentLevelName);
		Respawn.NotifyPreRespawnList();
	}
	
	public void ItemFound(int id) {
		// id is the index assigned in Awake, so it must be within the secretItems range.
		recolectedItems[id] = true;
		++pickedItems;
		prizes.text = pickedItems + "/" + itemCount;
		if (pickedItems == itemCount) {
			prizes.color = green;
		}
		PrizeRotationController.ShowPrize(currentLevel - 1, id);
	}
	
	/// <summary>
	/// Saves Final Results of the Level
	/// Best Time
	/// Less Deaths
	/// Items Recolected
	/// </summary>
	private void SaveValues() {
		// Detect TIME changes
		string key = currentLevelName + KEY_TIME;
		// Best values are kept only when improved, while the keys with a "C" suffix always hold
		// this run's values.
		if(timeElapsed < bestTime){
			bestTime = timeElapsed;
			GlobalConfig.SetFloat(key, bestTime);
			
			print("save time: " + key + " " + bestTime);
		}
		GlobalConfig.SetFloat(key + "C", timeElapsed);
		
		// Detech DEATH changes
		key = currentLevelName + KEY_DEATH;
		if (deathCount < lessDeaths) {
			lessDeaths = deathCount;
			GlobalConfig.SetInt(key, lessDeaths);
		}
		GlobalConfig.SetInt(key + "C", deathCount);
		
		// Detect ITEM changes
		int i;
		key = currentLevelName + KEY_ITEM;
		string itemKey;
		// A collected item's best key is set and never cleared here; only the "C" key for this run
		// is deleted when the item was missed.
		for (i = 0; i < recolectedItems.Length; ++i) {
			itemKey = key + i;
			if(recolectedItems[i]){
				GlobalConfig.SetString(itemKey, "" + true);
				GlobalConfig.SetString(itemKey + "C", "" + true);
			}
			else {
				GlobalConfig.DeleteKey(itemKey + "C");
			}
		}
		
		// Averages the three progress values and truncates, e.g. 90, 60 and 100 give 250 / 3 =
		// 83.33, stored as 83.
		bonusScore = (int)((ScoreCalculator.ProgressTime(timeElapsed, levelTime)
		           + ScoreCalculator.ProgressDeaths(deathCount) 
		           + ScoreCalculator.ProgressItems(pickedItems, itemCount)) / 3f);
		key = currentLevelName + KEY_BONUS;
		int bestBonus = GlobalConfig.GetInt(key, 0);
		if (bonusScore > bestBonus) {
			GlobalConfig.SetInt(key, bonusScore);
		}
		GlobalConfig.SetInt(key + "C", bonusScore);
		
		// Save data to disk
		GlobalConfig.Save();
		
		StartCoroutine(CheckAchievements());
	}
	
	/// <summary>
	/// Walks levels 1 to 14 one per frame and stops at the first level with no saved best time.
	/// level reaches 15 only when every level has a time, which the death, prize and gold
	/// achievements require; the time achievement needs at least five levels finished within par,
	/// compared as whole seconds.
	/// </summary>
	private IEnumerator CheckAchievements() {
		int totalTime = 0, totalDeaths = 0, totalPickedItems = 0, totalScore = 0;
		int level;
		for (level = 1; level < 15; level++) {
			string levelName = "Level" + level;
			float parTime = LevelConfigs.instance.levelsTime[level - 1];
			float currentTime = GlobalConfig.GetFloat(levelName + EndLevel.KEY_TIME, float.MaxValue);
			if (currentTime == float.MaxValue) break;
			if((int) (currentTime) <= (int) (parTime)) {
				totalTime++;
			}
			
			int currentDeaths = GlobalConfig.GetInt(levelName + EndLevel.KEY_DEATH, 0);
			totalDeaths += currentDeaths;
			
			int pickedItems = 0;
			int itemCount = LevelConfigs.instance.levelsItems[level - 1];
			for (int i = 0; i < itemCount; i++) {
				// Items are counted by key presence, so the stored value does not matter.
				if (GlobalConfig.HasKey(levelName + EndLevel.KEY_ITEM + i)) {
					++pickedItems;
				}
			}
			totalPickedItems += pickedItems;
			
			totalScore += ScoreCalculator.Time(parTime, currentTime);
			totalScore += ScoreCalculator.Deaths(currentDeaths);
			totalScore += ScoreCalculator.Prizes(pickedItems, itemCount);
			totalScore += ScoreCalculator.Bonus(GlobalConfig.GetInt(levelName + EndLevel.KEY_BONUS, 0));
			
			yield return null;
		}
		// Report Leaderboard.
		CloudOnce.Leaderboards.Score.SubmitScore(Mathf.Min(totalScore, 590400), null);
		// Report Achievements
		if (totalTime >= 5) {
			AchievementManager.UnlockAchievement(AchievementManager.Achievement.LevelTime);
		}
		if (level == 15) {
			if (totalDeaths == 0) {
				AchievementManager.UnlockAchievement(AchievementManager.Achievement.LevelDeath);
			}
			// Compares the summed item count across all levels with 19.
			if (totalPickedItems == 19) {
				AchievementManager.UnlockAchievement(AchievementManager.Achievement.LevelPrize);
			}
			if (totalTime == 14 && totalDeaths == 0 && totalPickedItems == 19) {
				AchievementManager.UnlockAchievement(AchievementManager.Achievement.LevelGold);
			}
		}
	}
	
	private void OnLevelGoal () {
		// Funcion para enviar analytics
		Analytics.CustomEvent("Level Goal", new Dictionary<string, object>
		{
			{ "Level Name", currentLevelName },
			{ "Time", timeElapsed},
			{ "Deaths", deathCount },
			{ "Objects", pickedItems },
		});

		if (!final14) {
			gui.OnLevelGoal ();
		}
	}
	
	/// <summary>
	/// Stores a menu position from the level number: below 6 gives 0, below 10 gives 1, below 14
	/// gives 2, otherwise 3; level 7 gives 1.
	/// </summary>
	private void OnDestroy() {
		if (isLevel) {
			GlobalConfig.SaveLastPos(
				currentLevel < 6 ? 0 : (currentLevel < 10 ? 1 : (currentLevel < 14 ? 2 : 3))
			);
		}
	}

	public void ResetData() {
		// Either wipes every PlayerPrefs entry or deletes only this scene's best time, deaths,
		// items and bonus, using the active scene name as the key prefix.
		if (resetAllData) {
			PlayerPrefs.DeleteAll ();
		} else {
			string keyLevel = SceneManager.GetActiveScene ().name;
			
			GlobalConfig.DeleteKey (keyLevel + KEY_TIME);
			GlobalConfig.DeleteKey (keyLevel + KEY_DEATH);
			
			string elementKey = keyLevel + KEY_ITEM;
			for (int i = 0; i < secretItems.Length; i++) {
				GlobalConfig.DeleteKey (elementKey + i);
			}
			GlobalConfig.DeleteKey (keyLevel + KEY_BONUS);
			
			GlobalConfig.RemoveSavedLevel(Utiles.GetLevelNum());
		}
	}
	
	#region External stats editor
	/// <summary>
	/// Restores a saved in-progress run: items must not be longer than secretItems, since each
	/// collected index calls OnFound on the matching item.
	/// </summary>
	public void SavedLevelData(float time, int deaths, bool[] items) {
		timeElapsed = time;
		deathCount = deaths;
		recolectedItems = new bool[items.Length];
		for (int i = 0; i < items.Length; i++) {
			recolectedItems[i] = items[i];
		}
		
		pickedItems = 0;
		for (int i = 0, len = recolectedItems.Length; i < len; i++) {
			if (recolectedItems[i]) {
				pickedItems++;
				secretItems[i].OnFound();
			}
		}

		prizes.text = pickedItems + "/" + itemCount;
		if (pickedItems == itemCount) {
			prizes.color = green;
		}
		// With zero deaths the deaths label is left as Awake set it.
		if (deathCount > 0) {
			this.deaths.text = "" + deathCount;
			this.deaths.color = red;
		}
	}
	
	/// <summary>
	/// Clears only item indices 0 to 2 for the given level, together with its best time, deaths and
	/// bonus.
	/// </summary>
	public static void RemoveLevelData(int level) {
		string keyLevel = "Level" + level;
		GlobalConfig.DeleteKey (keyLevel + KEY_TIME);
		GlobalConfig.DeleteKey (keyLevel + KEY_DEATH);
		
		string elementKey = keyLevel + KEY_ITEM;
		for (int i = 0; i < 3; i++) {
			GlobalConfig.DeleteKey (elementKey + i);
		}
		GlobalConfig.DeleteKey (keyLevel + KEY_BONUS);
	}
	
	#endregion
	#region ILoadingScreen implementation
	public void OnLoadStart() {}
	/// <summary>
	/// Regular levels show the score panel once loading ends; the final scene starts the timer at
	/// once and plays the opener instead.
	/// </summary>
	public void OnLoadEnd() {
		if(!final14) {
			showScoresContainer.Play (true);
		} else {
			timerOn = true;
			showOpener.Play(true);
		}
	}
	#endregion
	public void StartTimer() {
		timerOn = true;
	}
}
