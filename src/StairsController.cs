/*
 * Plays timed sequences of on/off stair patterns. ModeStep reschedules itself with Invoke after
 * the current mode's delayBetweenConfigs and applies that mode's next pattern. Next toggles only
 * the stairs whose state changes and plays the on or off clip on their sound players. ChangeMode
 * only picks the mode; the switch happens on the next step.
 */
using UnityEngine;

public class StairsController : MonoBehaviour, IRespawn {

	public AnimableObject[] stairs;
	public RandomSoundTimer[] soundPlayers;
	public AudioClip on;
	public AudioClip off;
	public Mode[] stairsModes;

	private int currentMode;
	private int lastMode;
	private bool[] lastStatus;

	private void Awake(){
		if(stairsModes.Length > 0){
			lastStatus = new bool[stairs.Length];
			for (int i = 0; i < lastStatus.Length; i++)
			{
				// All stairs are taken as on at start, so a pattern toggles only the ones it sets
				// off.
				lastStatus[i] = true;
			}
			currentMode = 0;
			ModeStep();
			Respawn.AddToRespawnList(this,0);
		}
	}

	public void ChangeMode(int mode){
		currentMode = Mathf.Clamp(mode,0,stairsModes.Length-1);
	}

	private void ModeStep(){
		// While the object is inactive the chain stops, because nothing is rescheduled.
		if(!gameObject.activeInHierarchy)
			return;
		if(lastMode != currentMode){
			// Leaving a mode rewinds it, so returning later starts from its first pattern.
			stairsModes[lastMode].Stop();
			Next();
		}
		else if(stairsModes[currentMode].stairsConfig.Length > 0)
			Next();

		lastMode = currentMode;

		Invoke("ModeStep",stairsModes[currentMode].delayBetweenConfigs);
	}

	private void Next(){
		stairsModes[currentMode].Next();
		var config = stairsModes[currentMode].Config();
		for(int i = 0; i < stairs.Length; i++){
			if(lastStatus[i] != config.status[i]){
				lastStatus[i] = !lastStatus[i];
				stairs[i].OnActivatorEnter();
				soundPlayers[i].source.clip = config.status[i] ? on : off;
				soundPlayers[i].OnActivatorEnter();
			}
		}
	}

	public void ReInit()
	{
		CancelInvoke();
		currentMode = 0;
		ModeStep();
	}

	[System.Serializable]
	public class Mode{
		public Stairs[] stairsConfig;
		public float delayBetweenConfigs = 2f;
		/// <summary>
		/// Starting at -1 lets the first Next land on 0; with three patterns the index runs 0, 1,
		/// 2, 0.
		/// </summary>
		private int currentConfig = -1;
		public void Stop(){ currentConfig = -1; }
		public void Next(){ 
			currentConfig++; 
			if(currentConfig >= stairsConfig.Length)
				currentConfig = 0; 
		}
		public Stairs Config(){ return stairsConfig[currentConfig]; }
	}

	[System.Serializable]
	public class Stairs{
		public bool[] status;
	}
}
