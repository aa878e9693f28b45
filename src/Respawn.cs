/*
 * Tracks the player's fall below the camera, kills and respawns the player at the start position,
 * and then re-initialises registered objects. Objects register into static lists shared by every
 * instance: a pre-respawn list that is notified at the moment of death, and numbered queues that
 * are re-initialised in ascending queue order after the player is moved back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;

public class Respawn : MonoBehaviour {

	public static Vector3 initialPosition;
	static Dictionary<int, List<IRespawn>> respawnListQueue = new Dictionary<int, List<IRespawn>>();
	static List<IRespawn> preRespawnList = new List<IRespawn>();
	public float RESPAWN_FALL;
	bool playerKilled;
	Animator anim;

	void Awake(){
		initialPosition = transform.position;
		anim = GetComponent<Animator>();
	}
	
	void Update () {

		if (!PlayerDot.instance.activate) {
			return;
		}

		// Height is measured against the camera, so with RESPAWN_FALL at -10 the player dies once
		// it is more than 10 units below the camera.
		float yFallDistance = transform.position.y - Camera.main.transform.position.y;
		if (yFallDistance < RESPAWN_FALL) {
			PlayerKilled();	
		}
	}

	public void PlayerKilled(){
		anim.SetTrigger(PlayerDot.HashPara.dead);
		// Pre-respawn items are re-initialised at the moment of death, before any death effect
		// plays.
		NotifyPreRespawnList();
		if (DeathEffect.instance) {
			// While the effect is active, respawning is not started here.
			if (DeathEffect.instance.activeEffect) {
				DeathEffect.instance.PlayEffect();
			}else{
				RespawnPlayer();
			}
		}else{
			RespawnPlayer();
		}
	}

	public void OnStop(){
		RespawnPlayer();
	}

	void RespawnPlayer(){
        string eventStringByRespawn = "deathPosition";
		Dictionary<string,object> eventDataByRespawn = new Dictionary<string,object>();
		eventDataByRespawn.Add ("level", Utiles.GetLevelNum());
		eventDataByRespawn.Add("position", transform.position);
		
		Analytics.CustomEvent(eventStringByRespawn, eventDataByRespawn);

		// Volemos al principio
		PlayerDot.instance.Reposition(initialPosition);
		RespawnList();
	}

	void RespawnList(){
		// Sorting the keys makes lower queue numbers re-initialise first, e.g. queue 0 before
		// queue 5.
		List<int> list = respawnListQueue.Keys.ToList();
		list.Sort();
		foreach (int queue in list) {
			List<IRespawn> items;
			respawnListQueue.TryGetValue(queue, out items);
			for (int i = 0; i < items.Count; i++) {
				IRespawn item = items[i];
				try{
					item.ReInit();
				}catch(System.Exception){
					items.Remove(item);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// The lists are static, so they are emptied here and do not carry over to the next scene.
	/// </summary>
	void OnDestroy () {
		respawnListQueue.Clear();
		preRespawnList.Clear();
	}

	private class QueueComparer : IComparer {
		public int Compare (System.Object a, System.Object b) {
			return ((int)a).CompareTo((int)b);
		}
	}

	public static void AddToRespawnList (IRespawn item, int queue = 0) {
		List<IRespawn> list;
		respawnListQueue.TryGetValue(queue, out list);
		// A queue's list is created the first time that number is used; adding the same item twice
		// stores it twice.
		if (list == null) {
			list = new List<IRespawn>();
			respawnListQueue.Add(queue, list);
		}
		list.Add(item);
	}

	public static void RemoveFromRespawnList (IRespawn item, int queue = 0) {
		// Every queue is searched and only the first match is removed; the queue argument only
		// appears in the error message.
		List<int> list = respawnListQueue.Keys.ToList();
		for (int i = 0, c = list.Count; i < c; i++) {
			List<IRespawn> items;
			respawnListQueue.TryGetValue(list[i], out items);
			if (items.Contains(item)) {
				items.Remove(item);
				return;
			}
		}
		Debug.LogError("Cannot remove " + item + " from respawn list queue " + queue);
	}

	public static void AddToPreRespawnList (IRespawn item) {
		if (item != null) {
			Respawn.preRespawnList.Add(item);
		}
	}

	public static void NotifyPreRespawnList () {
		for (int i = 0; i < preRespawnList.Count; i++) {
			IRespawn item = preRespawnList[i];
			try{
				item.ReInit();
			}catch{
				preRespawnList.Remove(item);
				i--;
			}
		}
	}
}
