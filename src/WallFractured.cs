/*
 * A wall of kinematic rock bodies that breaks when a layer 13 body collides with it or an
 * activator fires. On breaking, the rocks become dynamic and get one force push, the collider and
 * optional platform turn off, and a non-respawnable wall destroys itself after 10 seconds. Awake
 * records each rock's local pose so a respawnable wall can be rebuilt in ReInit. GenerateWall lays
 * child rocks out in two columns stacked upward and sizes the box collider to fit.
 */
using UnityEngine;

public class WallFractured : MonoBehaviour, IRespawn, IActivable
{
	public bool 					activated;
	Rigidbody[]						rocks;
	Vector3[]						rockPositions;
	Quaternion[]					rockRotations;
	Collider 						col = null;
	public float 					forceMultiplier = 100;
	public bool 					isRespawnable = false;
	public Vector3 					rocksSizes = Vector3.one;
	public Vector3 					force = Vector3.up;
	public Platform					platform = null;

	void Awake()
	{
		col = GetComponent<Collider>();
		rocks = GetComponentsInChildren<Rigidbody>(true);
		rockPositions = new Vector3[rocks.Length];
		rockRotations = new Quaternion[rocks.Length];
		for (int i = 0; i < rocks.Length; i++)
		{
			rockPositions[i] = rocks[i].transform.localPosition;
			rockRotations[i] = rocks[i].transform.localRotation;
		}
		// Registers even when the wall is not respawnable; in that case ReInit does nothing.
		Respawn.AddToRespawnList(this, 0);
	}

	void ActivateWall(Vector3 f)
	{
		activated = true;
		
		if (platform)
			platform.SetActive(false);
		
		var total = f * forceMultiplier;
		
		foreach (var rb in rocks)
		{
			// Skips rocks destroyed since Awake, which compare equal to null.
			if (!rb)
				continue;

			rb.isKinematic = false;
			rb.AddForce(total);
		}
		
		if (!isRespawnable)
			Invoke("Destruir", 10);

		if (col)
			col.enabled = false;
	}

	void Destruir()
	{
		Destroy(gameObject);
	}

	void OnCollisionEnter(Collision c)
	{
		if (activated)
			return;
		
		if (c.collider.gameObject.layer == 13)
		{
			// The push is the collision's relative velocity plus the configured force, later
			// scaled by forceMultiplier.
			ActivateWall(c.relativeVelocity + force);
		}
	}
	
	public void GenerateWall()
	{
		float y = rocksSizes.y * 0.5f;
		float z = rocksSizes.z * 0.5f;

		int rockCount = 0;
		Rigidbody child;
		for (int i = 0; i < transform.childCount; i++)
		{
			child = transform.GetChild(i).GetComponent<Rigidbody>();
			// Children without a Rigidbody are skipped, but rockCount counts only the rocks.
			if (!child) continue;

			child.name = "Rock" + rockCount;
			child.transform.localPosition = new Vector3(0, y, z);
			child.transform.localEulerAngles = Vector3.zero;
			child.transform.localScale = rocksSizes;
			child.velocity = Vector3.zero;
			child.angularVelocity = Vector3.zero;
			child.isKinematic = true;

			// z alternates sides and y steps up after every second rock. Example: with rocksSizes
			// (1,1,1), the rocks go to (0,0.5,0.5), (0,0.5,-0.5), (0,1.5,0.5) and (0,1.5,-0.5).
			z *= -1;
			++rockCount;
			if (rockCount % 2 == 0)
			{
				y += rocksSizes.y;
			}                      
		}	

		var collider = GetComponent<BoxCollider>();

		if (collider)
		{
			collider.enabled = true;
			// Sized from childCount, which includes children without a Rigidbody. Example: 4
			// children of size 1 give center y 1 and height 2.
			collider.center = Vector3.up * transform.childCount / 4 * rocksSizes.y;
			collider.size = new Vector3(rocksSizes.x, transform.childCount * rocksSizes.y / 2, rocksSizes.z * 2);
		}

	}
	
	#region Respawn
	
	public void ReInit()
	{

		if (isRespawnable)
		{
			for (int i = 0; i < rocks.Length; i++)
			{
				var rb = rocks[i];
				if (!rb)
					continue;

				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
				rb.isKinematic = true;
				// Rocks go back where the wall stood them.
				rb.transform.localPosition = rockPositions[i];
				rb.transform.localRotation = rockRotations[i];
			}
			
			activated = false;
			
			if (platform)
				platform.SetActive(true);
			
			if (col)
				col.enabled = true;
		}
	}
	#endregion

	#region IActivable implementation

	public void OnActivatorEnter ()
	{
		ActivateWall(force);
	}

	public void OnActivatorRestart ()
	{
	}
	#endregion
}
