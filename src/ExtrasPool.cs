/*
 * Hands out pooled copies of prefabs through static calls, keeping one lazily created
 * GameObjectPool per prefab instance ID and a map from each issued object's instance ID to its
 * prefab ID, so SaveObject can return it to the right pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtrasPool {
	static ExtrasPool instance;

	Dictionary<int, GameObjectPool> pools;
	Dictionary<int, int> indexPool;

	public ExtrasPool(){
		pools = new Dictionary<int, GameObjectPool>();
		indexPool = new Dictionary<int, int>();
	}

	public static GameObject GetObject (GameObject prefab)
	{
		if(instance == null) {
			instance = new ExtrasPool();
		}
		int idPrefab = prefab.GetInstanceID ();
		GameObjectPool pool;
		if (!instance.pools.TryGetValue (idPrefab, out pool)) {
			pool = new GameObjectPool ();
			pool.prefab = prefab;
			instance.pools.Add (idPrefab, pool);
		}
		
		GameObject go = pool.GetObject ();
		go.transform.parent = RuntimeObjectHolder.instance;
		// Add throws on an ID already present, so an object must be saved before it is handed out
		// again.
		instance.indexPool.Add (go.GetInstanceID (), idPrefab);
		return go;
	}
	
	public static void SaveObject (GameObject go)
	{
		if (instance == null) {
			Debug.LogError("You are trying to save something that hasn't been created.");
			return;
		}
		int idPrefab;
		instance.indexPool.TryGetValue (go.GetInstanceID (), out idPrefab);
		instance.indexPool.Remove (go.GetInstanceID ());
		GameObjectPool pool;
		instance.pools.TryGetValue (idPrefab, out pool);
		if (pool != null) {
			pool.SaveObject (go);
		} else {
			Debug.LogError("Pool error: Gameobject " + (go == null ? "is null":"name " + go.name));
		}
	}
}
