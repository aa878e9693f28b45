/*
 * Builds the extras statistics screen once, in Awake. For each level from level 1 that has a saved
 * best time, it reads and scores the saved stats, fills that level's row, scales its progress bar
 * and plays its medal tweens. It then writes the summed totals and an averaged medal bar and hides
 * itself. ShowStats opens the screen with flat ambient light and the slider at 0, LateUpdate keeps
 * the slider within the completed levels, and ReplayLevel turns the slider position into a level
 * to load. Fourteen levels and a 19-prize total are fixed in the code.
 */
using UnityEngine;

public class NewExtrasStats : MonoBehaviour
{
    [System.Serializable]
    public class LevelObjects
    {
        public UILabel parTime;
        public UILabel bestTime;
        public UILabel bonusTime;
        public UILabel deaths;
        public UILabel prizes;
        public GameObject[] treasures;
        public GameObject[] chests;
        public UILabel pointsTime;
        public UILabel pointsDeath;
        public UILabel pointsPrize;
        public UILabel pointsTotal;
        public Transform progressBar;
        public UIPlayTween[] medals;
        public UIPlayTween medalsColors;
    }

    [Header("General Objects")]
    public UILabel parTime;
    public UILabel bestTime;
    public UILabel bonusTime;
    public UILabel deaths;
    public UILabel prizes;
    public UILabel pointsTime;
    public UILabel pointsDeath;
    public UILabel pointsPrize;
    public UILabel pointsTotal;
    public Transform progressBar;
    public UIPlayTween[] medals;
    public UIPlayTween medalsColors;

    [Header("Levels Objects")]
    public LevelObjects[] levels;

    [Header("Other Objects")]
    public UIPlayTween tweener;
    public Color ambientColor;
    public UIProgressBar bar;
    public GameObject[] levelGOs;
    public UIWidget[] levelsNumber;

    private MainSelector mainSelector;
    /// <summary>
    /// Upper slider limit: the completed levels as a fraction of 14, set by Awake.
    /// </summary>
    private float maxBarValue = 1f;

    void Awake()
    {
        int levelsDone = 0;
        float bestT = 0;
        int deathsTotal = 0;
        int prizesTotal = 0;
        int pointsT = 0, pointsD = 0, pointsP = 0, totalPoints = 0;

        int bonusOutput = 0;
        int medalOutput;
        float totalMedal = 0;

        string points = " " + Localization.Get("Points");

        for (int a = 0, b = levels.Length; a < b; a++)
        {
            LevelObjects levelStats = levels[a];
            int levelNumber = a + 1;
            string prefix = "Level" + levelNumber;
            float bestTime = GlobalConfig.GetFloat(prefix + "T", float.MaxValue);
            // Stops at the first level with no saved time, so levels after a gap are not counted
            // even if they have saves.
            if (bestTime == float.MaxValue)
                break;

            levelsDone++;
            float parTime = LevelConfigs.instance.levelsTime[a];
            int deaths = GlobalConfig.GetInt(prefix + "D", int.MaxValue);

            int totalItems = LevelConfigs.instance.levelsItems[a];
            int pickedItems = 0;
            bool combined = true;
            // A collected item shows its treasure and hides its chest; an uncollected one leaves
            // both as set in the scene and clears combined.
            for (int c = 0; c < totalItems; c++)
            {
                if (GlobalConfig.HasKey(prefix + "I" + c))
                {
                    pickedItems++;
                    levelStats.treasures[c].SetActive(true);
                    levelStats.chests[c].SetActive(false);
                }
                else combined = false;
            }

            if (combined) // Show combined prizes in some levels
            {
                // On levels 5 and 10 a full set swaps the separate treasures for one extra object
                // at index totalItems, so those treasures arrays need one more entry.
                if (levelNumber == 5 || levelNumber == 10)
                {
                    for (int c = 0; c < totalItems; c++)
                    {
                        levelStats.treasures[c].SetActive(false);
                        levelStats.chests[c].SetActive(false);
                    }
                    levelStats.treasures[totalItems].SetActive(true);
                }
            }

            int scoreTime = ScoreCalculator.Time(parTime, bestTime);
            int scoreDeath = ScoreCalculator.Deaths(deaths);
            int scorePrize = ScoreCalculator.Prizes(pickedItems, totalItems);
            int scoreBonus = ScoreCalculator.Bonus(GlobalConfig.GetInt(prefix + "B", 0));
            int scoreTotal = scoreTime + scoreDeath + scorePrize + scoreBonus;

            ExtrasStats.SetTimeLabel(bestTime, levelStats.bestTime);
            ExtrasStats.SetTimeLabel(parTime, levelStats.parTime);
            levelStats.bonusTime.text = string.Empty + ScoreCalculator.TimeBonus(parTime, bestTime);
            levelStats.deaths.text = string.Empty + deaths;
            levelStats.prizes.text = pickedItems + "/" + totalItems;
            levelStats.pointsTime.text = scoreTime + points;
            levelStats.pointsDeath.text = scoreDeath + points;
            levelStats.pointsPrize.text = scorePrize + points;
            levelStats.pointsTotal.text = scoreTotal + points;

            float progress = ScoreCalculator.ProgressTime(bestTime, parTime);
            progress += ScoreCalculator.ProgressDeaths(deaths);
            progress += ScoreCalculator.ProgressItems(pickedItems, totalItems);

            Vector3 localScale = levelStats.progressBar.localScale;
            // The bar's x scale is progress over 9, so for example 4.5 gives a half-width bar.
            localScale.x = progress /9f;
            levelStats.progressBar.localScale = localScale;

            // Each medal reached adds 111, so tweenGroup becomes 111, 222 or 333 for one, two or
            // three medals.
            medalOutput = 0;
            if (progress >= 2.99f)
            {
                levelStats.medals[0].Play(true);
                medalOutput += 111;
            }
            if (progress >= 5.99f)
            {
                levelStats.medals[1].Play(true);
                medalOutput += 111;
            }
            if (progress >= 8.99f)
            {
                levelStats.medals[2].Play(true);
                medalOutput += 111;
            }
            if (medalOutput > 0)
            {
                levelStats.medalsColors.tweenGroup = medalOutput;
                levelStats.medalsColors.Play(true);
            }

            bestT += bestTime;
            deathsTotal += deaths;
            prizesTotal += pickedItems;
            pointsT += scoreTime;
            pointsD += scoreDeath;
            pointsP += scorePrize;
            bonusOutput += scoreBonus;
            totalPoints += scoreTotal;
            totalMedal += progress;
        }

        // Example: 5 levels done gives maxBarValue 5/14, about 0.357, which ReplayLevel rounds
        // back to level 5.
        float normalizeDiv = 1f / 14f;

        maxBarValue = normalizeDiv * levelsDone;

        // Rows after the last completed level are hidden and their numbers dimmed, so levelGOs and
        // levelsNumber need 14 entries each.
        for (int a = levelsDone; a < 14; a++)
        {
            levelGOs[a].SetActive(false);
            levelsNumber[a].alpha = 0.5f;
        }

        ExtrasStats.SetTimeLabel(bestT, bestTime);
        deaths.text = string.Empty + deathsTotal;
        prizes.text = prizesTotal + "/19";
        pointsTime.text = pointsT + points;
        pointsDeath.text = pointsD + points;
        pointsPrize.text = pointsP + points;
        pointsTotal.text = totalPoints + points;

        // Averaged over all 14 levels, not only the completed ones, so unplayed levels count as
        // zero and pull the overall medals down.
        totalMedal /= 14f;
        Vector3 scale = progressBar.localScale;
        scale.x = totalMedal / 9f;
        progressBar.localScale = scale;

        medalOutput = 0;
        if (totalMedal >= 2.99f)
        {
            medals[0].Play(true);
            medalOutput += 111;
        }
        if (totalMedal >= 5.99f)
        {
            medals[1].Play(true);
            medalOutput += 111;
        }
        if (totalMedal >= 8.99f)
        {
            medals[2].Play(true);
            medalOutput += 111;
        }
        if (medalOutput > 0)
        {
            medalsColors.tweenGroup = medalOutput;
            medalsColors.Play(true);
        }

        gameObject.SetActive(false);
    }

    public void ShowStats(MainSelector main)
    {
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        RenderSettings.ambientLight = ambientColor;
        bar.value = 0f;
        tweener.Play(true);
        mainSelector = main;
    }

    public void HideStats()
    {
        tweener.Play(false);
        mainSelector.CloseStats();
    }

    void LateUpdate()
    {
        // Clamped in LateUpdate, after the frame's other updates, so the slider cannot stay past
        // the last completed level.
        bar.value = Mathf.Clamp(bar.value, 0f, maxBarValue);
    }

    public void ReplayLevel()
    {
        // The slider value maps back to a level number: 5/14 times 14 rounds to 5, and a value of
        // 0 gives level 0, which returns without loading.
        int level = Mathf.RoundToInt(bar.value * 14f);
        if (level < 1 || level > 14) return;

        // Every chest and treasure object is switched off before the load starts.
        for (int a = 0; a < levels.Length; a++)
        {
            LevelObjects lo = levels[a];
            for (int b = 0; b < lo.chests.Length; b++)
                lo.chests[b].SetActive(false);
            for (int b = 0; b < lo.treasures.Length; b++)
                lo.treasures[b].SetActive(false);
        }

        LoadingScreen.instance.LoadLevel("Level" + level);
    }
}
