/*
 * The static constructor builds both shared pools once, loading their prefabs from Resources by
 * name before first use.
 */
using UnityEngine;

public class WaterPlanePool
{
	public static readonly GameObjectPool 	
		normal,
		slippery;

	static WaterPlanePool ()
	{
		normal = new GameObjectPool ();
		slippery = new GameObjectPool ();
		normal.prefab = Resources.Load ("WaterPlane") as GameObject;
		slippery.prefab = Resources.Load ("SlipperyWaterPlane") as GameObject;
	}
}
