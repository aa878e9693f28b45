/*
 * Shows a level's saved progress on a level-select marker in Awake. Time, death and item prize
 * renderers light up from GlobalConfig keys built from the level name, and a bonus material may
 * replace all three. A level whose "Level" + (n-1) time key is saved but whose own is not gets the
 * indicator material and animation and enables this component, so Update pushes colorIndicator
 * into the shared indicator material every frame. Reset and the Find context menu fill references
 * from named children.
 */
using UnityEngine;

public class LevelIndicator : MonoBehaviour
{
    public Renderer time, death, item, currentLevel, currentLevelNumber, outline, levelRoad;
    public Animator currentLevelAnim;
    public Material indicator;
    public Material[] bonusMat;
    public LevelButton levelData;
    public Color colorIndicator;

    void Reset()
    {
        // Starts disabled so Update runs only for the level Awake highlights; prizes and the
        // animation also start hidden.
        enabled = false;
        time = transform.FindChild("Time Prize").GetComponent<Renderer>();
        death = transform.FindChild("Death Prize").GetComponent<Renderer>();
        item = transform.FindChild("Item Prize").GetComponent<Renderer>();
        currentLevel = transform.FindChild("Current Level").GetComponent<Renderer>();
        currentLevelNumber = transform.FindChild("Current Level Number").GetComponent<Renderer>();
        levelRoad = transform.FindChild("Level Road").GetComponent<Renderer>();
        currentLevelAnim = GetComponent<Animator>();
        currentLevelAnim.enabled = false;
        time.enabled = false;
        death.enabled = false;
        item.enabled = false;
    }
    [ContextMenu("Find")]
    void Find()
    {
        time = transform.FindChild("Time Prize").GetComponent<Renderer>();
        death = transform.FindChild("Death Prize").GetComponent<Renderer>();
        item = transform.FindChild("Item Prize").GetComponent<Renderer>();
        currentLevel = transform.FindChild("Current Level").GetComponent<Renderer>();
        currentLevelNumber = transform.FindChild("Current Level Number").GetComponent<Renderer>();
        levelRoad = transform.FindChild("Level Road").GetComponent<Renderer>();
        currentLevelAnim = GetComponent<Animator>();
    }
    void Awake()
    {

        int levelNumber = levelData.levelNameNumber;
        string levelName = levelData.levelName;
        // Level numbers are 1-based while the config arrays start at 0, so level 3 reads slot 2.
        int index = levelNumber - 1;
        int itemNumber = LevelConfigs.instance.levelsItems[index];
        // Each collected item is its own key, e.g. level name "A" with 3 items checks "AI0", "AI1"
        // and "AI2".
        string itemString = levelName + "I";
        int itemCount = 0;

        for (int i = 0; i < itemNumber; i++)
        {
            if (GlobalConfig.HasKey(itemString + i))
                ++itemCount;
        }


        // float.MaxValue marks no saved time; otherwise the saved time and target are truncated to
        // whole numbers, so 41.9 against a target of 41 still earns the prize.
        float savedTime = GlobalConfig.GetFloat(levelName + "T", float.MaxValue);
        if (savedTime != float.MaxValue && (int)savedTime <= (int)LevelConfigs.instance.levelsTime[index])
            this.time.enabled = true;

        // A missing death count defaults to int.MaxValue, so only a stored 0 unlocks the death
        // prize.
        if (GlobalConfig.GetInt(levelName + "D", int.MaxValue) == 0)
            death.enabled = true;

        if (itemCount == itemNumber)
            item.enabled = true;

        int bonus = GlobalConfig.GetInt(levelName + "B", 0);
        // Bonus is a 1-based index into bonusMat, e.g. bonus 2 gives all three prizes bonusMat[1].
        if (bonus != 0)
            this.time.sharedMaterial = item.sharedMaterial = death.sharedMaterial = bonusMat[bonus - 1];

        if (GlobalConfig.GetFloat("Level" + levelNumber + "T", float.MaxValue) == float.MaxValue)
        {
            if (GlobalConfig.GetFloat("Level" + (levelNumber - 1) + "T", float.MaxValue) != float.MaxValue)
            {
                currentLevelNumber.sharedMaterial = currentLevel.sharedMaterial = indicator;
                if (levelRoad)
                    levelRoad.sharedMaterial = indicator;
                if (outline)
                    outline.sharedMaterial = indicator;
                currentLevelAnim.enabled = true;
                this.enabled = true;
            }
        }
        else
        {
            currentLevelNumber.sharedMaterial = currentLevel.sharedMaterial = this.time.sharedMaterial;
            if (levelRoad)
                levelRoad.sharedMaterial = this.time.sharedMaterial;
            if (outline)
                outline.sharedMaterial = this.time.sharedMaterial;
        }


    }
    private void Update()
    {
        indicator.color = colorIndicator;
    }
}
