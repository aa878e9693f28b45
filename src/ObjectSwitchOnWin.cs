/*
 * Deactivates objectSwitched at load unless this object's level already has a saved time.
 */
using UnityEngine;

public class ObjectSwitchOnWin : MonoBehaviour 
{
    public GameObject objectSwitched;
	void Awake () 
    {
        LevelButton level = GetComponent<LevelButton>();

        if(level && GlobalConfig.HasKey(level.levelName+"T"))
			return;

        objectSwitched.SetActive(false);
	}
}
