/*
 * Holds one entry in a linked chain of level buttons and works out once whether the level is
 * unlocked and which prizes it shows. CheckLevel sets this entry up from PlayerPrefs and then
 * calls the next entry, so one call on the first entry walks the whole chain. OnEnter and OnExit
 * recolour the level label, and SetActivePrizes toggles all the prize objects.
 */
using UnityEngine;

public class LevelStats : MonoBehaviour
{
    public ChapterStats chapter;
    public LevelStats prevLevel;
    public LevelStats nextLevel;
    public int levelNumber;

    public UILabel levelIndicator;

    public GameObject[] prizes;
    public GameObject combined;

    private bool isChecked = false;

    public bool hasPrevLevel
    {
        get;
        private set;
    }

    public bool hasNextLevel
    {
        get;
        private set;
    }

    public bool isEnabled
    {
        get;
        private set;
    }

    public void CheckLevel()
    {
        // isChecked makes the setup run once, so the one-unit forward shift of the prizes is never
        // applied twice; later calls only pass the walk on.
        if (!isChecked)
        {
            hasPrevLevel = prevLevel != null;
            hasNextLevel = nextLevel != null;
            string prefix = "Level" + levelNumber + "I";

            // A saved "T" key unlocks the level; each prize is collected when the "Level" + number
            // + "I" + index key exists.
            if (PlayerPrefs.HasKey("Level" + levelNumber + "T"))
            {
                isEnabled = true;
                bool containsAll = true;
                for (int a = 0, b = prizes.Length; a < b; a++)
                {
                    if (!PlayerPrefs.HasKey(prefix + a))
                    {
                        prizes[a].transform.position += Vector3.forward;
                        prizes[a].GetComponent<UIButton>().isEnabled = false;

                        containsAll = false;
                    }
                }

                // With every prize collected, the combined object replaces the separate ones, but
                // only where one is assigned.
                if (combined != null)
                {
                    if (containsAll)
                    {
                        for (int a = 0; a < prizes.Length; a++)
                        {
                            prizes[a].SetActive(false);
                        }
                        combined.SetActive(true);
                    }
                    else
                    {
                        combined.SetActive(false);
                    }
                }
            }
            else
            {
                isEnabled = false;

                // A locked level clears its predecessor's hasNextLevel; its own hasNextLevel is
                // unchanged, so the walk still continues past it.
                if (hasPrevLevel) prevLevel.hasNextLevel = false;
                for (int a = 0, b = prizes.Length; a < b; a++)
                {
                    prizes[a].transform.position += Vector3.forward;
                    prizes[a].GetComponent<UIButton>().isEnabled = false;
                }

                if (combined != null) combined.SetActive(false);
            }

            isChecked = true;
        }

        if (hasNextLevel)
            nextLevel.CheckLevel();
    }

    public void OnEnter()
    {
        levelIndicator.color = chapter.chapterColor;
    }

    public void OnExit()
    {
        levelIndicator.color = Color.black;
    }

    public void SetActivePrizes(bool activate)
    {
        foreach (GameObject a in prizes)
        {
            a.SetActive(activate);
        } 
    }

    [ContextMenu("asdasd")]
    void Getui()
    {
    }
}
