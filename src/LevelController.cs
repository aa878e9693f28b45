/*
 * Seeds a static level part counter, which other scripts change, from the inspector value. When a
 * saved level is being continued, it waits for the frame end and clears the continue flag. It then
 * runs the LevelSetup at the saved part index and passes on the saved time, deaths and items.
 * AddSetup records the player and camera rig in a new LevelSetup.
 */
using UnityEngine;
using System.Collections;

public class LevelController : MonoBehaviour {

	public static int CURRENT_PART;
	public int currentPart;
    public static bool continueLevel { get; private set; }
	
	public bool test;
	public LevelSetup[] parts;

	public void Awake(){
		CURRENT_PART = currentPart;
        continueLevel = GlobalConfig.continueLevel && GlobalConfig.SavedLevel(Utiles.GetLevelNum()).level != 0;
    }

    public IEnumerator Start() {
        yield return new WaitForEndOfFrame();

        if (continueLevel) {
            GlobalConfig.continueLevel = false;
            GlobalConfig.SavedLevelData saved = GlobalConfig.SavedLevel(Utiles.GetLevelNum());

            parts[saved.part].Setup();
            EndLevel.instance.SavedLevelData(saved.time, saved.deaths, saved.items);
        }
    }
	
	public void AddSetup(){
		LevelSetup setup = gameObject.AddComponent<LevelSetup>();
		setup.partSetup = CURRENT_PART;
		setup.transforms = new Transform[2];
		setup.transforms[0] = PlayerDot.instance.transform;
		setup.transforms[1] = Camera.main.transform.parent;
		setup.CopyAll();
	}
}
