/*
 * Drives a stats screen that opens on totals for all levels and then steps through chapters and
 * levels, animating each label from the value last shown to the new one. Navigation methods move
 * currentChapter and currentLevel, set the buttons through CheckButtons and queue a loader
 * coroutine with MyStartCoroutine. Only one loader runs at a time. A new request waits in
 * nextCoroutine and makes the running loop stop early, and each loader starts the waiting one when
 * it ends.
 */
using UnityEngine;
using System.Collections;

public class ExtrasStats : MonoBehaviour
{
	public MMenu menu;

	[Header("Labels")]
	public UILabel labelParTime;
	public UILabel labelLevelTime;
	public UILabel labelLevelDeaths;
	public UILabel labelScorePrizes;
	public UILabel labelScoreTime;
	public UILabel labelScoreDeaths;
	public UILabel labelScoreBonus;
	public UILabel labelScoreTotal;
	public UILabel labelTotalItems;
	public UILabel labelTotalTime;
	public UILabel labelTotalDeaths;
	public UILabel labelScoreTotalPrizes;
	public UILabel labelScoreTotalTime;
	public UILabel labelScoreTotalDeaths;
	public UILabel labelScoreTotalBonus;
	public UILabel labelScoreTotalTotal;

	[Header("Tweeners")]
	public UIPlayTween levelLabels;
	public UIPlayTween generalStatsLabels;
	public UIPlayTween prizeBackground;

	[Header("Buttons")]
	public UIButton prevChapterButton;
	public UIButton nextChapterButton;
	public UIButton prevLevelButton;
	public UIButton nextLevelButton;

	[Header("Prizes")]
	public Transform itemsHolder;
	public Transform[] prizesPositions;

	public UnityEngine.AnimationCurve lerpSpeed;

	public ChapterStats currentChapter;
	public LevelStats currentLevel;
	public PrizeRotationController prizeController;
	public Color ambientColor;
	
	private UIPlayTween tweener;
	private bool backPressed;
	/// <summary>
	/// Index of the level PrevChapter lands on. It is zero except while PrevLevel crosses into an
	/// earlier chapter.
	/// </summary>
	private int gotoLevel;
	private bool showingStats;
	private bool showingPrize;
	/// <summary>
	/// Values currently on the labels. Each loader animates from these and stores where it stopped.
	/// </summary>
	private float currentBestTime;
	private float currentParTime;
	private int currentItems;
	private int currentDeaths;
	private int currentScoreTime;
	private int currentScorePrizes;
	private int currentScoreDeaths;
	private int currentScoreBonus;
	private int currentScoreTotal;
	/// <summary>
	/// The loader running now and at most one waiting. A new request replaces the waiting one, so
	/// only the latest request runs next.
	/// </summary>
	private IEnumerator currentCoroutine;
	private IEnumerator nextCoroutine;

	public bool clearData;
	public float startDelay = 1f;
	public float animationDuration = 1f;
	public float textAnimationDuration = 1f;
	[Range(1, 14)]
	public int maxLevelData = 15;
	
	public void Awake()
	{
		tweener = this.GetComponent<UIPlayTween>();
		// The prize holder stays hidden until the totals have finished loading.
		itemsHolder.gameObject.SetActive(false);
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// level is the level to land on, and zero stays on the totals. For zero the panel tween waits
	/// startDelay inside PlayStats; for any other level it plays at once.
	/// </summary>
	public void OpenStats(int level = 0)
	{
		this.gameObject.SetActive (true);
		StartCoroutine (PlayStats (level));
		
		if (level != 0)
			tweener.Play (true);
	}

	IEnumerator CloseStats()
	{
		// menu.CloseStats runs after startDelay, and the panel is disabled once animationDuration
		// has passed in total. Then the values listed here reset to zero.
		yield return new WaitForFixedSeconds (startDelay);
		menu.CloseStats ();
		yield return new WaitForFixedSeconds (animationDuration - startDelay);
		backPressed = false;
		currentBestTime = currentParTime = currentDeaths = currentScoreTime = currentScorePrizes = currentScoreDeaths = currentScoreTotal = 0;
		itemsHolder.gameObject.SetActive (false);
		this.gameObject.SetActive (false);
	}

	public void OnBackPressed()
	{
		// Repeated presses are ignored until CloseStats has finished.
		if (backPressed) return;

		// Stopping every coroutine and clearing the queue keeps a running loader from handing off
		// to a waiting one during the close.
		StopAllCoroutines ();
		currentCoroutine = nextCoroutine = null;
		
		backPressed = true;
		tweener.Play (false);
		StartCoroutine (CloseStats ());
		
		// Walks back to the first chapter and calls OnEnter on each one, so the walk ends with the
		// first chapter shown and its neighbours hidden.
		while (currentChapter.hasPrevChapter) {
			currentChapter = currentChapter.prevChapter;
			currentChapter.OnEnter ();
		}
		
		currentLevel = currentChapter.levels [0];
	}

	IEnumerator PlayStats(int level)
	{
		yield return new WaitForFixedSeconds (startDelay);

		RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
		RenderSettings.ambientLight = ambientColor;

		if (level == 0)
			tweener.Play (true);

		// Level and chapter flags must be set before ShowStats and the button checks read them.
		currentLevel.CheckLevel ();
		currentChapter.CheckChapter ();

		ShowStats ();
		
		if(!currentLevel.isEnabled)
		{
			nextChapterButton.isEnabled = false;
			nextLevelButton.isEnabled = false;
		}

		// Steps forward one level per frame. The first NextLevel leaves the totals for the first
		// level of the current chapter, so level 3 ends two levels past it. Each step queues its
		// loader through MyStartCoroutine, which cuts short the one running.
		int max = Mathf.Clamp (level, 0, 15);
		for(int i = 0; i < max; i++)
		{
			yield return null;
			NextLevel();
		}
		
		// For a starting level other than 0 and 14, each prize flagged in EndLevel.RecolectedDiff
		// has its glitter enabled, matched by index with currentLevel.prizes.
		if(level != 0 &&  level != 14)
		{
			var recolected = EndLevel.RecolectedDiff;
			for(int i = 0; i < recolected.Length; i++)
			{
				if(recolected[i])
					currentLevel.prizes[i].GetComponentInChildren<PrizeGlitter>(true).EnableGlitter();
			}
		}
	}
	
	IEnumerator LoadLevel(int level)
	{
		// Keys use "Level" plus the 1-based level number, while the config arrays are read at
		// level - 1.
		string prefix = "Level" + level;
		
		float bestTime = PlayerPrefs.GetFloat (prefix + EndLevel.KEY_TIME, float.MaxValue);
		float parTime = LevelConfigs.instance.levelsTime [level - 1];

		// With no stored best time the labels keep their values and the queue moves on at once.
		if (bestTime == float.MaxValue) {
			currentCoroutine = nextCoroutine;
			nextCoroutine = null;
			if (currentCoroutine != null)
				StartCoroutine (currentCoroutine);
			yield break;
		}
		
		// A missing death count reads as int.MaxValue here.
		int deaths = PlayerPrefs.GetInt (prefix + EndLevel.KEY_DEATH, int.MaxValue);
		int totalItems = LevelConfigs.instance.levelsItems [level - 1];
		
		int pickedItems = 0;
		// An item counts as picked when a key for its index exists, whatever value it holds.
		for(int i = 0; i < totalItems; i++)
		{
			if(PlayerPrefs.HasKey(prefix + EndLevel.KEY_ITEM + i))
				pickedItems++;
		}
		
		int scoreTime = ScoreCalculator.Time(parTime, bestTime);
		int scoreDeath = ScoreCalculator.Deaths(deaths);
		int scorePrize = ScoreCalculator.Prizes(pickedItems, totalItems);
		int scoreBonus = ScoreCalculator.Bonus(PlayerPrefs.GetInt(prefix + EndLevel.KEY_BONUS, 0));
		int scoreTotal = scoreTime + scoreDeath + scorePrize + scoreBonus;	

		// prizesPositions is indexed by level number, and index 0 is used by the totals.
		Vector3 nextPosition = prizesPositions[level].localPosition;

		float lerp = 0;
		float time = 0;
		string points = " " + Localization.Get ("Points");

		// The loop lasts about textAnimationDuration seconds of unscaled time, so a zero timeScale
		// does not stall it. It ends early once another loader is queued.
		while (time < 1 && nextCoroutine == null)
		{
			yield return new WaitForEndOfFrame();
		
			time += Time.unscaledDeltaTime * (1 / textAnimationDuration);
			// The curve shapes the progress, and clamping keeps lerp between 0 and 1 even if the
			// curve overshoots.
			lerp = Mathf.Clamp01(lerpSpeed.Evaluate(time));
			
			SetTimeLabel(Mathf.Lerp(currentBestTime, bestTime, lerp), labelLevelTime);
			SetTimeLabel(Mathf.Lerp(currentParTime, parTime, lerp), labelParTime);
			labelLevelDeaths.text = string.Empty + (int)Mathf.Lerp(currentDeaths, deaths, lerp);
			
			labelScorePrizes.text = ((int)Mathf.Lerp(currentScorePrizes, scorePrize, lerp)) + points;
			labelScoreTime.text = ((int)Mathf.Lerp(currentScoreTime, scoreTime, lerp)) + points;
			labelScoreDeaths.text = ((int)Mathf.Lerp(currentScoreDeaths, scoreDeath, lerp)) + points;
			labelScoreBonus.text = ((int)Mathf.Lerp(currentScoreBonus, scoreBonus, lerp)) + points;
			labelScoreTotal.text = ((int)Mathf.Lerp(currentScoreTotal, scoreTotal, lerp)) + points;
			
			// Lerping from the holder's own position each frame eases it toward the slot rather
			// than moving it at a steady rate.
			itemsHolder.localPosition = Vector3.Lerp(itemsHolder.localPosition, nextPosition, lerp);
		}
		
		// Storing the point reached lets an interrupted animation carry on from what is on screen.
		// A total animating from 100 to 300 and cut at lerp 0.5 stores 200, and the next animation
		// starts from 200.
		currentBestTime = Mathf.Lerp(currentBestTime, bestTime, lerp);
		currentParTime = Mathf.Lerp(currentParTime, parTime, lerp);
		currentDeaths = (int)Mathf.Lerp(currentDeaths, deaths, lerp);
		currentScorePrizes = (int)Mathf.Lerp(currentScorePrizes, scorePrize, lerp);
		currentScoreTime = (int)Mathf.Lerp(currentScoreTime, scoreTime, lerp);
		currentScoreDeaths = (int)Mathf.Lerp(currentScoreDeaths, scoreDeath, lerp);
		currentScoreBonus = (int)Mathf.Lerp(currentScoreBonus, scoreBonus, lerp);
		currentScoreTotal = (int)Mathf.Lerp(currentScoreTotal, scoreTotal, lerp);
		
		// The waiting loader, if any, becomes current. Otherwise currentCoroutine becomes null, so
		// MyStartCoroutine starts the next request directly.
		currentCoroutine = nextCoroutine;
		nextCoroutine = null;
		
		if (currentCoroutine != null)
			StartCoroutine (currentCoroutine);
	}
	
	IEnumerator LoadGeneralStats()
	{
		float totalTime = 0;
		int totalDeaths = 0;
		int totalPickedItems = 0;
		
		int scoreTime = 0;
		int scoreDeath = 0;
		int scorePrize = 0;
		int scoreBonus = 0;
		
		// Sums levels 1 to 14 and stops at the first level with no stored best time, so levels
		// after a gap are left out of the totals.
		for(int i = 1; i < 15; i++)
		{
			string prefix = "Level" + i;
			float parTime = LevelConfigs.instance.levelsTime [i - 1];
			float bestTime = PlayerPrefs.GetFloat (prefix + EndLevel.KEY_TIME, float.MaxValue);
			
			if (bestTime == float.MaxValue)
				break;

			totalTime += bestTime;
			
			int deaths = PlayerPrefs.GetInt (prefix + EndLevel.KEY_DEATH, 0);
			totalDeaths += deaths;
			
			int totalItems = LevelConfigs.instance.levelsItems [i - 1];
			int pickedItems = 0;
			for(int j = 0; j < totalItems; j++)
			{
				if(PlayerPrefs.HasKey(prefix + EndLevel.KEY_ITEM + j))
					pickedItems++;
			}
			totalPickedItems += pickedItems;
			
			scoreTime += ScoreCalculator.Time(parTime, bestTime);
			scoreDeath += ScoreCalculator.Deaths(deaths);
			scorePrize += ScoreCalculator.Prizes(pickedItems, totalItems);
			scoreBonus += ScoreCalculator.Bonus(PlayerPrefs.GetInt(prefix + EndLevel.KEY_BONUS, 0));
		}
		
		int scoreTotal = scoreTime + scoreDeath + scorePrize + scoreBonus;
		
		Vector3 nextPosition = prizesPositions[0].localPosition;
		
		float lerp = 0;
		float time = 0;
		string points = " " + Localization.Get ("Points");
		
		while (time < 1 && nextCoroutine == null)
		{
			yield return new WaitForEndOfFrame();
			
			time += Time.unscaledDeltaTime * (1 / textAnimationDuration);
			lerp = Mathf.Clamp01(lerpSpeed.Evaluate(time));
			
			// Picked items are shown out of a fixed 20.
			labelTotalItems.text = ((int)Mathf.Lerp(currentItems, totalPickedItems, lerp)) + "/20";
			// Total time starts from currentBestTime, so moving from a level to the totals
			// animates from that level's best time.
			SetTimeLabel(Mathf.Lerp(currentBestTime, totalTime, lerp), labelTotalTime);
			labelTotalDeaths.text = string.Empty + (int)Mathf.Lerp(currentDeaths, totalDeaths, lerp);
			
			labelScoreTotalPrizes.text = ((int)Mathf.Lerp(currentScorePrizes, scorePrize, lerp)) + points;
			labelScoreTotalTime.text = ((int)Mathf.Lerp(currentScoreTime, scoreTime, lerp)) + points;
			labelScoreTotalDeaths.text = ((int)Mathf.Lerp(currentScoreDeaths, scoreDeath, lerp)) + points;
			labelScoreTotalBonus.text = ((int)Mathf.Lerp(currentScoreBonus, scoreBonus, lerp)) + points;
			labelScoreTotalTotal.text = ((int)Mathf.Lerp(currentScoreTotal, scoreTotal, lerp)) + points;
			
			itemsHolder.localPosition = Vector3.Lerp(itemsHolder.localPosition, nextPosition, lerp);
		}
		
		currentItems = (int)Mathf.Lerp(currentItems, totalPickedItems, lerp);
		currentBestTime = Mathf.Lerp(currentBestTime, totalTime, lerp);
		// The totals view has no par time, so the next level's par animates up from zero.
		currentParTime = 0;
		currentDeaths = (int)Mathf.Lerp(currentDeaths, totalDeaths, lerp);
		currentScorePrizes = (int)Mathf.Lerp(currentScorePrizes, scorePrize, lerp);
		currentScoreTime = (int)Mathf.Lerp(currentScoreTime, scoreTime, lerp);
		currentScoreDeaths = (int)Mathf.Lerp(currentScoreDeaths, scoreDeath, lerp);
		currentScoreBonus = (int)Mathf.Lerp(currentScoreBonus, scoreBonus, lerp);
		currentScoreTotal = (int)Mathf.Lerp(currentScoreTotal, scoreTotal, lerp);
		
		// The prize holder is shown once the totals animation completes or is cut short.
		itemsHolder.gameObject.SetActive(true);
		
		currentCoroutine = nextCoroutine;
		nextCoroutine = null;
		
		if (currentCoroutine != null)
			StartCoroutine (currentCoroutine);
	}

	private void ShowStats()
	{
		// Plays the level labels forward and the general labels in reverse, the opposite of the
		// switch in NextChapter, then queues the totals.
		levelLabels.playDirection = AnimationOrTween.Direction.Forward;
		levelLabels.Play (true);

		generalStatsLabels.playDirection = AnimationOrTween.Direction.Reverse;
		generalStatsLabels.Play (true);

		showingStats = true;

		MyStartCoroutine (LoadGeneralStats());

		CheckButtons (false);
	}

	private void CheckButtons(bool forward)
	{
		// forward is true after moving ahead. Going back is then always possible, and the next
		// buttons turn off at the end of the chain. After moving back, the totals view allows only
		// forward moves; on any other view, next level is on and next chapter follows
		// hasNextChapter.
		if (forward) 
		{
			prevChapterButton.isEnabled = true;
			prevLevelButton.isEnabled = true;

			if(!currentChapter.hasNextChapter)
				nextChapterButton.isEnabled = false;

			if(!currentLevel.hasNextLevel)
				nextLevelButton.isEnabled = false;
		}
		else
		{
			if(showingStats)
			{
				nextChapterButton.isEnabled = true;
				nextLevelButton.isEnabled = true;
				prevChapterButton.isEnabled = false;
				prevLevelButton.isEnabled = false;
			}
			else
			{
				if(currentChapter.hasNextChapter)
					nextChapterButton.isEnabled = true;

				nextLevelButton.isEnabled = true;
			}
		}
	}

	private void MyStartCoroutine(IEnumerator routine)
	{ 
		// While a loader runs, the new one waits and replaces any earlier waiting one, which never
		// runs.
		if (currentCoroutine != null)
			nextCoroutine = routine;
		else {
			currentCoroutine = routine;
			StartCoroutine (routine);
		}
	}

	public void NextChapter()
	{
		if (!showingStats) {
			currentChapter = currentChapter.nextChapter;
			currentChapter.OnEnter ();

			currentLevel.OnExit ();
			currentLevel = currentChapter.levels [0];
			currentLevel.OnEnter ();
		} else {
			// From the totals view this only switches panels and opens the first level of the
			// current chapter; the chapter itself does not change.
			generalStatsLabels.playDirection = AnimationOrTween.Direction.Forward;
			generalStatsLabels.Play (true);

			levelLabels.playDirection = AnimationOrTween.Direction.Reverse;
			levelLabels.Play (true);

			currentLevel.OnExit ();
			currentLevel = currentChapter.levels [0];
			currentLevel.OnEnter ();
			showingStats = false;
		}

		MyStartCoroutine (LoadLevel(currentLevel.levelNumber));

		CheckButtons (true);
	}

	public void PrevChapter()
	{
		// With no earlier chapter, going back returns to the totals. gotoLevel picks the landing
		// level and is 0 unless PrevLevel sets it.
		if (currentChapter.hasPrevChapter) {
			currentChapter = currentChapter.prevChapter;
			currentChapter.OnEnter ();
			
			currentLevel.OnExit ();
			currentLevel = currentChapter.levels [gotoLevel];
			currentLevel.OnEnter ();

			MyStartCoroutine(LoadLevel(currentLevel.levelNumber));
			
			CheckButtons (false);
		}
		else
			ShowStats ();
	}

	public void NextLevel()
	{
		if (!showingStats) {
			// When the next level is in another chapter, NextChapter makes the move and lands on
			// that chapter's first level.
			if (currentChapter != currentLevel.nextLevel.chapter)
				NextChapter ();
			else {
				currentLevel.OnExit ();
				currentLevel = currentLevel.nextLevel;
				currentLevel.OnEnter ();

				MyStartCoroutine (LoadLevel (currentLevel.levelNumber));

				CheckButtons (true);
			}
		}
		else
			NextChapter();
	}

	public void PrevLevel()
	{
		if (currentLevel.hasPrevLevel) {
			if (currentChapter != currentLevel.prevLevel.chapter) {
				// Crossing into the previous chapter lands on its last level. gotoLevel is then
				// reset so the chapter buttons still land on first levels.
				gotoLevel = currentLevel.prevLevel.chapter.levels.Length - 1;
				PrevChapter ();
				gotoLevel = 0;
			}
			else{
				currentLevel.OnExit ();
				currentLevel = currentLevel.prevLevel;
				currentLevel.OnEnter ();

				MyStartCoroutine(LoadLevel(currentLevel.levelNumber));
			}

			CheckButtons (false);
		}
		else
			ShowStats ();
	}

	public void ShowPrize(LevelStats level, GameObject prize)
	{
		// Only one prize shows at a time, and only for the level on screen.
		if (showingPrize || !level.Equals(currentLevel)) return;

		showingPrize = true;
		prizeBackground.Play (true);
		prizeController.EnableController (prize);
	}

	public void ClosePrize()
	{
		if (!showingPrize) return;
		
		showingPrize = false;
		prizeBackground.Play (false);
		prizeController.DisableController();
	}

	public static void SetTimeLabel(float time, UILabel label)
	{
		// Minutes include whole hours and days, seconds always take two digits, and fractions are
		// dropped. For example, 125.5 seconds gives "2:05" and 3725 seconds gives 62 minutes,
		// "62:05".
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(time);
		
		int minutes = timeSpan.Minutes + (timeSpan.Hours + timeSpan.Days * 24) * 60;
		
		int minuteDigits = 
			(minutes >= 1000) ? 4 : 
				(minutes >= 100) ? 3 :
				(minutes >= 10) ? 2 : 1;
		
		string format = string.Format("{{0:D{0}}}:{{1:D2}}", minuteDigits);
		
		label.text = string.Format(format, minutes, timeSpan.Seconds);
	}
}
