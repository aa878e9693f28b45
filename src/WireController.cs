/*
 * Lays the rope's children along curve in this object's local space, with x running from -1 toward
 * 1 and y taken from the curve. It also draws the curve, and the line between pointA and pointB,
 * as editor gizmos.
 */
using UnityEngine;

public class WireController : MonoBehaviour {

	public AnimationCurve curve;
	public Transform pointA;
	public Transform pointB;
	public Transform rope;
	public float drawPoints = 20f;

	public void AdjustRope(){
		if(!rope)
			return;
		int childCount = rope.childCount;
		// Children are spaced 2 / childCount apart from -1, so four children sit at -1, -0.5, 0
		// and 0.5.
		float step = 2f/childCount;
		float x = -1f;
		float y;
		for(int i = 0; i < childCount; i++){
			y = curve.Evaluate(x);
			rope.GetChild(i).position = transform.TransformPoint(new Vector3(x,y,0));
			x += step;
		}
	}

	void OnDrawGizmos()
	{
		if(!pointA || !pointB)
			return;
		Vector3 prevPoint;
		Vector3 currPoint = pointA.localPosition;
		float x = -1f;
		float step = 2f/drawPoints;
		currPoint.y = curve.Evaluate(-1f);
		Gizmos.color = Color.yellow;
		// Draws drawPoints segments, the first starting from pointA's local x and z at the curve's
		// height at -1.
		for(x = x + step; x < (1f + step); x += step){
			prevPoint = currPoint;
			currPoint.x = x;
			currPoint.y = curve.Evaluate(x);
			Gizmos.DrawLine(transform.TransformPoint(prevPoint),transform.TransformPoint(currPoint));
		}
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(pointA.position,pointB.position);
	}
}
