/*
 * Runs the same pooling scheme per instance: pools are keyed by prefab instance ID, and each
 * issued object's ID is recorded so SaveObject finds the pool it came from.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolInstanceIDManager{
	Dictionary<int, GameObjectPool> pools;
	Dictionary<int, int> indexPool;

	public PoolInstanceIDManager(){
		pools = new Dictionary<int, GameObjectPool>();
		indexPool = new Dictionary<int, int>();
	}

	public GameObject GetObject (GameObject prefab)
	{
		int idPrefab = prefab.GetInstanceID ();
		GameObjectPool pool;
		if (!pools.TryGetValue (idPrefab, out pool)) {
			pool = new GameObjectPool ();
			pool.prefab = prefab;
			pools.Add (idPrefab, pool);
		}

		GameObject go = pool.GetObject ();
		go.transform.parent = RuntimeObjectHolder.instance;
		indexPool.Add (go.GetInstanceID (), idPrefab);
		return go;
	}

	public void SaveObject (GameObject go)
	{
		int idPrefab;
		// For an object never issued here, idPrefab stays 0, so unless a pool is keyed by 0 the
		// lookup fails and the error is logged.
		indexPool.TryGetValue (go.GetInstanceID (), out idPrefab);
		indexPool.Remove (go.GetInstanceID ());
		GameObjectPool pool;
		pools.TryGetValue (idPrefab, out pool);
		if (pool != null) {
			pool.SaveObject (go);
		} else {
			Debug.LogError("Pool error: Gameobject " + (go == null ? "is null":"name " + go.name));
		}
	}
}
