/*
 * Keeps the init and end markers at the furthest z that boatSide has reached: the lowest if
 * minValue is set, otherwise the highest. It draws the line between them as a gizmo.
 */
using UnityEngine;

public class LimitLine : MonoBehaviour {

	public bool updateLimits = true;
	public Transform init;
	public Transform end;
	public Transform boatSide;

	public Color color = Color.red;
	public bool minValue;
	float lastValue;

	void Awake(){
		// Starting at the opposite extreme lets the first frame take boatSide's z. When tracking
		// the maximum, z values 5, 8, 6 give 5, 8, 8.
		lastValue = (minValue) ? float.MaxValue : float.MinValue;
	}

	public void Update()
	{
		if(updateLimits) {
			float z = boatSide.position.z;
			float target = minValue ? Mathf.Min(lastValue,z) : Mathf.Max(lastValue,z);
			lastValue = target;
			Vector3 v1 = init.position;
			v1.z = target;
			init.position = v1;
			v1 = end.position;
			v1.z = target;
			end.position = v1;
		}
	}

	void OnDrawGizmos(){
		Gizmos.color = color;
		Gizmos.DrawLine(init.position, end.position);
	}
}
