/*
 * Pools GameObjects per prefab loaded from Resources. PoolManager picks a random pool on each get
 * and remembers, by instance id, which pool each handed-out object came from, so SaveObject can
 * return it to that pool. Saved objects are deactivated and stacked. A get reactivates the most
 * recently saved object or instantiates a new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pool<T>
{
	Stack<T>		objects = new Stack<T>();

	protected virtual T Generate()
	{
		return default(T);
	}

	public virtual T GetObject()
	{
		if (objects.Count > 0)
		{
			return objects.Pop();
		}
		
		return Generate();
	}

	public virtual void SaveObject(T obj)
	{
		objects.Push(obj);
	}
}

public class GameObjectPool : Pool<GameObject>
{
	public GameObject prefab;

	protected override GameObject Generate()
	{
		return GameObject.Instantiate(prefab);
	}

	public override GameObject GetObject()
	{
		GameObject go = base.GetObject();
		// A destroyed Unity object compares equal to null, so a stored object destroyed while
		// pooled is discarded and the stack is popped again.
		if (go == null)
		{
			return GetObject();
		}

		go.SetActive(true);
		return go;
	}

	public override void SaveObject(GameObject obj)
	{
		obj.SetActive(false);
		base.SaveObject(obj);
	}
}

public class PoolManager
{
	GameObjectPool[]			pools;

	Dictionary<int, int>		indexPool;

	public PoolManager()
	{
	}

	public PoolManager(string[] goNames)
	{
		Init(goNames);
	}

	public void Init(string[] goNames)
	{
		indexPool = new Dictionary<int, int>();

		pools = new GameObjectPool[goNames.Length];
		for (int i = 0; i < goNames.Length; ++i)
		{
			GameObjectPool pool = new GameObjectPool();
			pool.prefab = Resources.Load(goNames[i]) as GameObject;
			pools[i] = pool;
		}
	}

	public GameObject GetObject()
	{
		int index = Random.Range(0, pools.Length);

		GameObject go = pools[index].GetObject();

		// Dictionary.Add throws on a duplicate key, so an object must be saved before the same
		// instance can be handed out again.
		indexPool.Add(go.GetInstanceID(), index);
		return go;
	}

	public void SaveObject(GameObject go)
	{
		int id = go.GetInstanceID();
		int index;
		// An id missing from the map leaves index at 0, so such an object goes back to the first
		// pool.
		indexPool.TryGetValue(id, out index);
		indexPool.Remove(id);
		pools[index].SaveObject(go);
	}
}
