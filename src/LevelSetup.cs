/*
 * Stores a snapshot of transforms, the player's platform and camera follow settings for one level
 * part, and Setup restores it. The restore runs as a coroutine. It places the transforms, runs the
 * listed movers and applies the platform and camera settings. After two frame ends it sends
 * OnTriggerEnter to the listed objects with the player's capsule and disables others, and after
 * two more it sets the static part counter. CopyAll, CopyPositions and CopyRotations fill the
 * arrays from the current transforms.
 */
using UnityEngine;
using System.Collections;

public class LevelSetup : MonoBehaviour {
	public int partSetup;
	public Transform[] transforms;
	public Vector3[] positions;
	public Vector3[] eulerAngles;
	public ObjectMover[] triggersBeforeCheckpoint;
	public GameObject[] sendTriggerMessage;
	public GameObject[] disableFromCheckpoint;
	public Platform platform;
	public FollowCharacter followCharacter;
	public string levelPart = "Part ";
	
	public void Setup(){
		StartCoroutine(SetupNextFrame());
	}

	IEnumerator SetupNextFrame() {
		GetComponent<LevelController>().currentPart = partSetup;
		// positions and eulerAngles are read at the same index as transforms, so each must be at
		// least as long as transforms. The Copy methods keep them the same length.
		for(int i = 0, max = transforms.Length; i < max; i++){
			transforms[i].position = positions[i];
			transforms[i].eulerAngles = eulerAngles[i];
		}
		
		for(int i = 0, max = triggersBeforeCheckpoint.Length; i < max; i++){
			triggersBeforeCheckpoint[i].Execute();
		}

        PlayerDot.instance.platform = platform;

        if (followCharacter) {
            FollowCharacter c = Camera.main.transform.parent.GetComponent<FollowCharacter>();

            if (c) {
                c.CopyValues(followCharacter);
                c.ReInit();
            }
        }

        // These waits push the trigger messages and disabling to later frames, so they come after
        // the restored placements have gone through at least one frame.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        for (int i = 0, max = sendTriggerMessage.Length; i < max; i++) {
            sendTriggerMessage[i].SendMessage("OnTriggerEnter", PlayerDot.instance.capsule, 
                SendMessageOptions.DontRequireReceiver);
        }

        for(int i = 0, max = disableFromCheckpoint.Length; i < max; i++){
		    disableFromCheckpoint[i].SetActive(false);
	    }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if(Application.isPlaying)
            LevelController.CURRENT_PART = partSetup;
	}
	
	public void CopyAll(){
		positions = new Vector3[transforms.Length];
		eulerAngles = new Vector3[transforms.Length];
		for(int i = 0, max = transforms.Length; i < max; i++){
			positions[i] = transforms[i].position;
			eulerAngles[i] = transforms[i].eulerAngles;
		}
		
		platform = PlayerDot.instance.platform;

		FollowCharacter c = Camera.main.transform.parent.GetComponent<FollowCharacter>();
		
		if(c){
			followCharacter = c.lastFC; 
		}
	}

    public void CopyPositions() {
		positions = new Vector3[transforms.Length];
		for(int i = 0, max = transforms.Length; i < max; i++){
			positions[i] = transforms[i].position;
		}
	}
	
	public void CopyRotations(){
		eulerAngles = new Vector3[transforms.Length];
		for(int i = 0, max = transforms.Length; i < max; i++){
			eulerAngles[i] = transforms[i].eulerAngles;
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.color = Color.yellow;
		for(int i = 0, max = transforms.Length; i < max; i++)
		{
			if(transforms[i].gameObject.layer == 9)
			{
				Gizmos.DrawSphere(positions[i], 0.25f);
				break;
			}
		}
	}
}
