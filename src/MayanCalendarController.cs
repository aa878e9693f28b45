/*
 * Runs a three-ring calendar puzzle in which levers step rings through positions 0 to 3; matching
 * openConmbination opens the main door, and matching secretCombination opens the secret door and
 * enables its platform. Start picks a random starting combination that avoids every listed prevent
 * position, sets up the ring animations and toggles the disc of any ring already on a target
 * value. OnLeverActivated is throttled by a cooldown. It steps the rings linked to the lever and
 * flips their discs, then checks both combinations and toggles each door only when that door's
 * state changes. Discs 3 and 4 follow the two doors.
 */
using UnityEngine;
using System;

public class MayanCalendarController : MonoBehaviour {
	public int[] openConmbination;
	public int[] secretCombination;
	public int[] currentConmbination;
	public AnimableObject door;
	public AnimableObject secretDoor;
	public Platform secretPlatform;
	public bool randomize;
	public float delayBetweenActivations = 3f;

	[Serializable]
	public class PreventPosition{
		public int[] state;
	}
	[Serializable]
	public class LeverPosition{
		public int[]
		state,
		dir;
	}

	public PreventPosition[] preventPositions;
	public LeverPosition[] leverPositions;
	public AnimableObject[] calendar;
	public AnimableObject[] levers;
	public DiscColor[] discs;
	public MayanCalendarSound soundController;
	public Color right, wrong;

	private float activatedTime;
	private bool isOpen, secretOpen;

    public void Start(){
        //Initial config;
		currentConmbination = new int[3];
		//prevent start open
		while(randomize){
			randomize = false;
			for(int i = 0; i < 3; i++){
				currentConmbination[i] = UnityEngine.Random.Range(0, 4);
			}
			for(int i = 0; i < preventPositions.Length; i++){
				var prevPos = preventPositions[i];
				randomize = true;
				for(int j = 0; j < 3; j++){
					randomize &= (currentConmbination[j] == prevPos.state[j]);
				}
				if(randomize){
					break;
				}
			}
		}
		for(int i = 0; i < 3; i++){
			calendar[i].currentAnimation = currentConmbination[i] - 1;
			calendar[i].OnActivatorEnter();
			if(currentConmbination[i] == openConmbination[i] || 
			   currentConmbination[i] == secretCombination[i])
				discs[i].ToggleColor();
		}
        secretPlatform.SetActive(false);
    }
    public void OnLeverActivated(int index){
        // Ignores pulls that come within delayBetweenActivations seconds of the last accepted one,
        // which is 3 seconds by default.
        if (Time.time - activatedTime < delayBetweenActivations)
            return;
        activatedTime = Time.time;
		//movemenet calendar
		var sLever = leverPositions[index];
		for(int i = 0; i < sLever.state.Length; i++){
			var pos = sLever.state[i];
			//movement in direction calendar
			if(sLever.dir[i] < 0){
				// Backward steps go back two animation indices before calling OnActivatorEnter,
				// while forward steps leave the index as it is, so the same call moves the ring in
				// either direction.
				calendar[pos].currentAnimation -= 2;
				currentConmbination[pos]--;
				// Wraps around the four positions, so stepping back from 0 gives 3 and stepping
				// forward from 3 gives 0.
				if(currentConmbination[pos] < 0)
					currentConmbination[pos] = 3;
			}else{
				currentConmbination[pos]++;
				if(currentConmbination[pos] > 3)
					currentConmbination[pos] = 0;
			}
			calendar[pos].OnActivatorEnter();
			discs[pos].ToggleColor();
		}
		levers[index].OnActivatorEnter();
		//check door
		bool isAcert = true;
		for(int i = 0; i < 3; i++){
			isAcert &= currentConmbination[i] == openConmbination[i];
		}
		if(isAcert && !isOpen){
			door.OnActivatorEnter();
			isOpen = true;
			if(soundController)
				soundController.PlayOpenDoor();
			discs[3].ToggleColor();
		}
		else if(!isAcert && isOpen){
			door.OnActivatorEnter();
			isOpen = false;
			if(soundController)
				soundController.PlayCloseDoor();
			discs[3].ToggleColor();
		}
		//check secret door
		isAcert = true;
		for(int i = 0; i < 3; i++){
			isAcert &= currentConmbination[i] == secretCombination[i];
		}
		if(isAcert && !secretOpen){
			secretDoor.OnActivatorEnter();
			secretOpen = true;
			secretPlatform.SetActive(true);
			if(soundController)
				soundController.PlayOpenDoor();
			discs[4].ToggleColor();
		}
		else if(!isAcert && secretOpen){
			secretDoor.OnActivatorEnter();
			secretOpen = false;
			secretPlatform.SetActive(false);
			if(soundController)
				soundController.PlayCloseDoor();
			discs[4].ToggleColor();
		}

    }
}
