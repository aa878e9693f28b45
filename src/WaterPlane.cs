/*
 * Animates one water strip along a river. While Loading it stays at the river's highest
 * connection, lengthens toward the river end at the river's velocity and widens up to its original
 * width; while Moving it advances along the river and narrows, and while reversing it only
 * narrows. Once the width drops below zero, Save returns it to its pool and resets it. Shader
 * property IDs are resolved once for all instances.
 */
using UnityEngine;

public class WaterPlane : MonoBehaviour, IRespawn
{

	public enum States
	{
		Loading,
		Moving
	}

	public static int idOffset;
	public static int idScale;
	public static int idTiling;
	static bool loaded;

	public Renderer[] rends;
	public float widthSpeed = 1f;
	float movement;
	WaterRiver _river;
	float initialWidth;
	float cutoffUp;
	float cutoffDown;
	float targetCutoffUp;
	float targetCutoffDown;
	bool savingObject;
	public WaterRiver initialRiver;
	public float position;
	public float length;
	public States state;
	public bool full;
	public GameObjectPool pool;
	public bool reversing;

	public WaterRiver river {
		get {
			return _river;
		}
		// Leaving a river removes the plane from that river's planes list; joining one aligns the
		// plane with the river and adds it, and assigning the same river again does nothing.
		set {
			if (_river == value)
				return;
			if (_river != null) {
				_river.planes.Remove (this);
			}
			_river = value;
			if (_river == null)
				return;
			transform.rotation = Quaternion.LookRotation (_river.transform.forward, _river.transform.up);
			_river.planes.Add (this);
		}
	}

	public float fillPercentage {
		get {
			return transform.localScale.z / river.length;
		}
	}

	public void Awake ()
	{
		if (!loaded) {
			idOffset = Shader.PropertyToID ("_Offset");

			idScale = Shader.PropertyToID ("_Scale");
			idTiling = Shader.PropertyToID ("_Tiling");
			loaded = true;
		}
		Vector3 scale = transform.localScale;
		// The original x scale becomes the width cap; the plane starts at zero width and grows in
		// Update.
		initialWidth = scale.x;
		scale.x = 0;
		transform.localScale = scale;
		Respawn.AddToRespawnList (this, 10);
		transform.parent = RuntimeObjectHolder.instance;
	}

	public void Update ()
	{
		if (savingObject)
			return;
		if (!reversing) {
			
			Vector3 forward = river.end.position - river.init.position;
			float distance = Vector3.Distance (transform.position, river.end.position);
			Vector3 scale = transform.localScale;
			
			float addition = river.velocity * Time.deltaTime;
			length += addition;
			
			// Once full, the strip follows the distance to the end; for example distance 5, length
			// 4.9 and addition 0.2 give scale.z 5.1, set full, and the clamp below cuts length to
			// 5.
			scale.z = full ? distance : length;
			full = scale.z >= distance;
			rends [0].material.SetFloat (idScale, scale.z);
			transform.position = Vector3.Lerp (river.init.position, river.end.position, position);
			if (river.revert) {
				transform.rotation = Quaternion.LookRotation (forward, river.transform.up);
			}
			float highestConnection = river.highestConnection;
			float lengthRiver = river.length;
			if (state == States.Loading) {
				position = highestConnection;
				if (full) {
					length = distance;
				}
				scale.x = Mathf.Clamp (scale.x + Time.deltaTime * widthSpeed * 0.5f, 0.01f, initialWidth);
				movement = Mathf.Repeat (movement + addition, 10);
			} else {
				// position is a 0 to 1 fraction along the river, so the distance moved is divided
				// by the river length.
				position += addition / lengthRiver;
				// The lower clamp of -1 lets the width go below zero, which triggers Save below.
				scale.x = Mathf.Clamp (scale.x - Time.deltaTime * widthSpeed, -1, initialWidth);
			}
			
			length = Mathf.Clamp (length, 0, distance);
			rends [0].material.SetFloat (idOffset, scale.z + movement);
			transform.localScale = scale;
			if (scale.x < 0)
				Save ();
		} else {
			transform.rotation = Quaternion.LookRotation ((river.init.position - river.end.position), river.transform.up);
			Vector3 localScale = transform.localScale;
			localScale.x = Mathf.Clamp (localScale.x - Time.deltaTime * widthSpeed, -1, initialWidth);
			transform.localScale = localScale;
			if (localScale.x < 0)
				Save ();
		}
	}

	public void ExpandPlane ()
	{
		transform.position = Vector3.Lerp (river.init.position, river.end.position, position);
		Vector3 scale = transform.localScale;
		scale.x = initialWidth;
		Vector3 forward = river.end.position - river.init.position;
		float distance = Vector3.Distance (transform.position, river.init.position + forward);
		scale.z = length = distance;
		rends [0].material.SetFloat (idScale, scale.z);
		rends [0].material.SetFloat (idOffset, scale.z + movement);
		transform.localScale = scale;
		state = States.Loading;
		full = true;
	}

	void Save ()
	{
		if (!gameObject.activeInHierarchy)
			return;
		// Makes Update skip this object while it is being returned and reset.
		savingObject = true;
		pool.SaveObject (gameObject);
		// Clearing river also removes this plane from the old river's planes list through the
		// setter.
		river = null;
		movement = 0;
		position = 0;
		length = 0;
		full = false;
		state = States.Loading;
		rends [0].material.SetFloat (idScale, 0);
		rends [0].material.SetFloat (idOffset, 0);
		Vector3 scale = transform.localScale;
		scale.x = 0.01f;
		scale.z = 0.01f;
		transform.localScale = scale;
		savingObject = reversing = false;
	}

	public void ReInit ()
	{
		if (river && river.dontReset)
			return;
			Save ();
	}
}
