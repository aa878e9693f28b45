/*
 * Drives the end-of-level results panel. Awake works out the stored record score from the
 * unsuffixed save keys and hides the panel. InitStats later reads the "C"-suffixed keys, fills the
 * labels, computes four scores and three progress-bar increments, then shows the panel and starts
 * its intro tween. Each LerpTexts call drains one score label into the total while the next bar
 * increment fills and unlocks medals, and Update turns the bar value into a global shader property
 * every frame. Skip jumps straight to the final state, and ShowPrizes and HidePrizes run or clear
 * the chest animations.
 */
using UnityEngine;
using System.Collections;

public class LevelGoalStats : MonoBehaviour
{
    public float textAnimationDuration;
    public AnimationCurve lerpSpeed;
    public UIPlayTween initialTweener;
    /// <summary>
    /// Static, so the record computed by a loadRecord instance is the one every instance compares
    /// against and shows.
    /// </summary>
    static private int record;

    public UILabel[] labelLevelNumber;

    public GameObject[] iconsHolder;

    public AnimatorArray[] prizesHolder;

    public Color[] colorBackground;

    public Color[] colorMisc;

    public UIWidget background;

    public UIWidget misc;

    public UILabel[] labelLevelTime;

    public UILabel[] labelParTime;

    public UILabel[] labelLevelDeaths;

    public UILabel[] labelLevelPrizes;

    public UILabel labelScoreTime;

    public UILabel labelScoreDeaths;

    public UILabel labelScorePrizes;

    public UILabel labelScoreBonus;

    public UILabel labelScoreTotal;

    public UILabel labelScoreRecord;

    public Color timeColorRed;

    /// <summary>
    /// Static and 1-based; only an Awake with loadRecord set assigns it, so InitStats depends on
    /// such an instance having woken first.
    /// </summary>
    static private int level;

    public bool loadRecord;

    public Transform startBarTransform;

    public Transform endBarTransform;

    public OptionsGUI.GameObjectArray[] medalsFill;

    public UIPlayTween[] medalTweeners;

    public float timeBetweenChest = 1f;

    public UIPlayTween[] skipTweens;

    public AudioSource uiSource;

    public AudioSource[] chestSource;

    public AudioClip chestNotOpening;

    public GameObject newRecord;

    bool[] medalReached = new bool[3];
    /// <summary>
    /// Medal thresholds on the 0 to 9 progress scale, set just under 3, 6 and 9, so a float sum a
    /// rounding error short of a whole number still unlocks its medal.
    /// </summary>
    float[] progressUnlock = new float[] { 2.9999f, 5.9999f, 8.9999f };

    float bestTime;
    float parTime;
    int deaths;
    int totalItems;
    int pickedItems;

    int scoreTime;
    int scoreDeath;
    int scorePrize;
    int scoreBonus;
    int scoreTotal;

    int hashProgress;

    float startBar;
    float endBar;
    float progress;
    /// <summary>
    /// Three entries, for time, deaths and items, consumed in that order by IncreaseProgressBar
    /// through progressIndex.
    /// </summary>
    float[] progressBarIncrements;
    int progressIndex;
    int index;
    string levelName;

    bool hidden;

    void Awake()
    {
        // startBar and endBar are the screen-space x pixels of the bar's two ends, read once here,
        // so moving those transforms later does not change the bar mapping.
        hashProgress = Shader.PropertyToID("_ProgressFill");
        startBar = UICamera.mainCamera.WorldToScreenPoint(startBarTransform.position).x;
        endBar = UICamera.mainCamera.WorldToScreenPoint(endBarTransform.position).x;
        progress = 0f;
        progressIndex = 0;
        progressBarIncrements = new float[3];
        Shader.SetGlobalFloat(hashProgress, progress);

        if (loadRecord)
        {
            level = Utiles.GetLevelNum();
            string prefix = "Level" + level;

            // float.MinValue marks a level with no saved best time, and that case gives a record
            // of 0.
            bestTime = GlobalConfig.GetFloat(prefix + "T", float.MinValue);
            if (bestTime != float.MinValue)
            {
                parTime = LevelConfigs.instance.levelsTime[level - 1];
                deaths = GlobalConfig.GetInt(prefix + "D", int.MaxValue);
                totalItems = LevelConfigs.instance.levelsItems[level - 1];
                pickedItems = 0;
                // Collected items are counted by key presence only; the stored values are never
                // read.
                for (int a = 0; a < totalItems; a++)
                    if (GlobalConfig.HasKey(prefix + "I" + a)) pickedItems++;

                record = ScoreCalculator.Time(parTime, bestTime) + ScoreCalculator.Deaths(deaths) +
                        ScoreCalculator.Prizes(pickedItems, totalItems) + ScoreCalculator.Bonus(GlobalConfig.GetInt(prefix + "B", 0));
            }
            else
            {
                record = 0;
            }
            
        }
        // Starts inactive; InitStats reactivates it, and coroutines such as those started by
        // LerpTexts cannot start on an inactive object.
        gameObject.SetActive(false);
    }

    public void InitStats()
    {
        levelName = "Level" + level;
        // Missing keys fall back to float.MaxValue for time and int.MaxValue for deaths, and those
        // values go straight into the ScoreCalculator methods.
        bestTime = GlobalConfig.GetFloat(levelName + "TC", float.MaxValue);
        parTime = LevelConfigs.instance.levelsTime[level - 1];
        deaths = GlobalConfig.GetInt(levelName + "DC", int.MaxValue);
        totalItems = LevelConfigs.instance.levelsItems[level - 1];
        pickedItems = 0;
        for (int a = 0; a < totalItems; a++)
            if (GlobalConfig.HasKey(levelName + "I" + a + "C")) pickedItems++;

        scoreTime = ScoreCalculator.Time(parTime, bestTime);
        scoreDeath = ScoreCalculator.Deaths(deaths);
        scorePrize = ScoreCalculator.Prizes(pickedItems, totalItems);
        scoreBonus = ScoreCalculator.Bonus(GlobalConfig.GetInt(levelName + "BC", 0));
        scoreTotal = scoreTime + scoreDeath + scorePrize + scoreBonus;

        if (scoreTotal > record) { newRecord.SetActive(true); }

        // Casting to int compares truncated values: best 60.7 against par 60.2 gives 60 against
        // 60, so the time label is not turned red.
        if ((int)bestTime > (int)parTime) foreach (UILabel a in labelLevelTime) a.color = timeColorRed;
        if (deaths > 0) foreach (UILabel a in labelLevelDeaths) a.color = timeColorRed;
        if (pickedItems != totalItems) foreach (UILabel a in labelLevelPrizes) a.color = timeColorRed;

        foreach (UILabel a in labelLevelNumber) a.text = string.Empty + level;
        foreach (UILabel a in labelLevelTime) ExtrasStats.SetTimeLabel(bestTime, a);
        foreach (UILabel a in labelParTime) ExtrasStats.SetTimeLabel(parTime, a);
        foreach (UILabel a in labelLevelDeaths) a.text = string.Empty + deaths;
        foreach (UILabel a in labelLevelPrizes) a.text = pickedItems + "/" + totalItems;
        labelScoreTime.text = string.Empty + scoreTime;
        labelScoreDeaths.text = string.Empty + scoreDeath;
        labelScorePrizes.text = string.Empty + scorePrize;
        labelScoreBonus.text = string.Empty + scoreBonus;
        // The total starts at 0 because AddStat parses it and adds the drained points to it frame
        // by frame.
        labelScoreTotal.text = "0";
        labelScoreRecord.text = string.Empty + record;

        // Zero-based index into the per-level colour, icon and prize arrays, so each of them needs
        // an entry for every level.
        index = level - 1;

        background.color = colorBackground[index];
        misc.color = colorMisc[index];
        iconsHolder[index].SetActive(true);

        progressBarIncrements[0] = ScoreCalculator.ProgressTime(bestTime, parTime);
        progressBarIncrements[1] = ScoreCalculator.ProgressDeaths(deaths);
        progressBarIncrements[2] = ScoreCalculator.ProgressItems(pickedItems, totalItems);

        gameObject.SetActive(true);
        
        initialTweener.OnActivatorEnter();
        uiSource.Play();
    }

    /// <summary>
    /// Each call drains one score label into the total; only the first three calls also advance the
    /// bar, one increment each.
    /// </summary>
    public void LerpTexts(UILabel from)
    {
        StartCoroutine(AddStat(from, labelScoreTotal));
        if (progressIndex < progressBarIncrements.Length)
            StartCoroutine(IncreaseProgressBar());
    }

    IEnumerator AddStat(UILabel from, UILabel to)
    {
        float lerp = 0f;
        float time = 0;
        // Both labels must hold plain integers, since int.Parse runs on the source here and on the
        // total every frame.
        int fromPoints = int.Parse(from.text);
        int toPoints;
        int prevFrom = 0;
        int newFrom = 0;

        while (time < 1f)
        {
            yield return null;
            // Unscaled time keeps the count running while the game is paused; time reaches 1 after
            // textAnimationDuration seconds.
            time += Time.unscaledDeltaTime * (1f / textAnimationDuration);
            lerp = Mathf.Clamp01(lerpSpeed.Evaluate(time));

            // Example: with 500 points and lerp 0.4 the source shows 300 and 200 have moved, and
            // the total gains only the change since last frame (200 minus prevFrom), so all 500
            // arrive once lerp reaches 1.
            newFrom = (int)Mathf.Lerp(fromPoints, 0, lerp);
            // A source that reaches 0 is hidden instead of showing 0, and a source that starts at
            // 0 is hidden on the first frame.
            if (newFrom != 0) from.text = newFrom + string.Empty;
            else from.gameObject.SetActive(false);

            newFrom = fromPoints - newFrom;
            toPoints = int.Parse(to.text);
            to.text = toPoints + (newFrom - prevFrom) + string.Empty;
            prevFrom = newFrom;
        }
    }

    IEnumerator IncreaseProgressBar()
    {
        float lerp = 0f;
        float time = 0;
        // Takes the next increment and advances progressIndex at once, so a coroutine started
        // before this one ends gets the following increment.
        float toProgress = progressBarIncrements[progressIndex];
        progressIndex++;
        float prevProgress = 0f;
        float newProgress = 0;

        while (time < 1f)
        {
            yield return null;
            time += Time.unscaledDeltaTime * (1f / textAnimationDuration);
            lerp = Mathf.Clamp01(lerpSpeed.Evaluate(time));

            newProgress = Mathf.Lerp(0f, toProgress, lerp);
            // Swaps this coroutine's previous share for its new one instead of overwriting
            // progress, so overlapping coroutines add up correctly.
            progress = progress - prevProgress + newProgress;
            prevProgress = newProgress;

            for (int a = 0; a < medalReached.Length; a++)
            {
                // Checked every frame, so a medal lights as soon as the running total crosses its
                // threshold mid-animation, and the flag stops it lighting twice.
                if (progress >= progressUnlock[a] && !medalReached[a])
                {
                    medalReached[a] = true;
                    medalsFill[a].gameObjects[0].SetActive(false);
                    medalsFill[a].gameObjects[1].SetActive(true);
                    medalTweeners[a].OnActivatorEnter();
                }
            }
        }
    }

    public void Update()
    {
        // Maps progress 0 to 9 onto a pixel x between the bar ends, then to a fraction of the
        // screen width: ends at 100 and 900, progress 4.5 and width 1000 give 0.5.
        Shader.SetGlobalFloat(hashProgress, Mathf.Lerp(startBar, endBar, progress / 9f) / Screen.width);
    }

    public void Skip()
    {
        for (int a = 0, b = skipTweens.Length; a < b; a++)
        {
            // Clearing onFinished detaches any follow-up steps chained to these tweens, so the
            // skipped sequence does not continue from them.
            skipTweens[a].onFinished.Clear();
            skipTweens[a].ResetToBeginning(false);
        }

        // Stops any running AddStat, IncreaseProgressBar and OpenChest; ShowPrizes below then
        // starts a fresh chest coroutine.
        StopAllCoroutines();

        // Progress is rebuilt from all three increments instead of added to, so increments that
        // already played are not counted twice.
        progress = 0f;
        for (int a = 0; a < progressBarIncrements.Length; a++)
            progress += progressBarIncrements[a];

        for (int a = 0; a < medalReached.Length; a++)
        {
            if (progress >= progressUnlock[a] && !medalReached[a])
            {
                medalReached[a] = true;
                medalsFill[a].gameObjects[0].SetActive(false);
                medalsFill[a].gameObjects[1].SetActive(true);
                medalTweeners[a].ResetToBeginning(false);
            }
        }
        
        // Only the total is set here; the individual score labels keep whatever value AddStat left
        // in them.
        labelScoreTotal.text = string.Empty + scoreTotal;
        
        ShowPrizes();

        uiSource.Stop();
    }

    public void ShowPrizes()
    {
        // hidden is set only by HidePrizes, and after that the chests never restart on this
        // instance.
        if (hidden) return;
        StartCoroutine(OpenChest());
    }

    IEnumerator OpenChest()
    {
        bool combine = true;
        // The combined chest exists only on levels 5 and 10 and only when every item has its "C"
        // key; it uses the extra animator at index totalItems, one past the per-item ones.
        if (level == 5 || level == 10)
        {
            for (int a = 0; a < totalItems; a++)
                if (!GlobalConfig.HasKey(levelName + "I" + a + "C"))
                { combine = false; break; }
        } else combine = false;

        if (combine)
        {
            prizesHolder[index].anims[totalItems].gameObject.SetActive(true);
            prizesHolder[index].anims[totalItems].enabled = true;
            prizesHolder[index].anims[totalItems].CrossFadeInFixedTime("Chest Opening", 0.1f);
            chestSource[0].Play();
        }
        else
        {
            // Chests open one by one, timeBetweenChest real-time seconds apart so a pause does not
            // hold them; uncollected items get the not-opening animation and clip.
            for (int a = 0; a < totalItems; a++)
            {
                prizesHolder[index].anims[a].gameObject.SetActive(true);
                prizesHolder[index].anims[a].enabled = true;
                if (GlobalConfig.HasKey(levelName + "I" + a + "C"))
                {
                    prizesHolder[index].anims[a].CrossFadeInFixedTime("Chest Opening", 0.1f);
                }
                else
                {
                    prizesHolder[index].anims[a].CrossFadeInFixedTime("Chest Not Opening", 0.1f);
                    chestSource[a].clip = chestNotOpening;
                }
                chestSource[a].Play();
                yield return new WaitForSecondsRealtime(timeBetweenChest);
            }
        }
    }

    public void HidePrizes()
    {
        hidden = true;
        StopAllCoroutines();
        for (int a = 0; a < totalItems; a++)
            prizesHolder[index].anims[a].gameObject.SetActive(false);
        if (level == 5 || level == 10)
            prizesHolder[index].anims[totalItems].gameObject.SetActive(false);
        // GetComponentsInChildren skips inactive objects by default, so only particle systems that
        // are currently active are switched off.
        ParticleSystem[] fx = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in fx)
            p.gameObject.SetActive(false);
    }

    /// <summary>
    /// Wraps an array so that a per-level list of chest animators can be serialized by Unity, which
    /// does not serialize arrays of arrays directly.
    /// </summary>
    [System.Serializable]
    public class AnimatorArray
    {
        public Animator[] anims;
    }
}
