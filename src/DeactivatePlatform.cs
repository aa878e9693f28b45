/*
 * Turns a platform off while, in screen space, the river's init-to-end line crosses the platform's
 * line widened by `width`, and turns it back on otherwise. The platform is also turned back on
 * when the river has no planes or when this component is disabled. Both lines are projected
 * through the main camera in every LateUpdate, so the result depends on the current view.
 */
using UnityEngine;

[RequireComponent(typeof(WaterRiver))]
public class DeactivatePlatform : MonoBehaviour 
{
	WaterRiver 				river;
	public float 			width = 0;
	public Platform			platform;

	void Awake()
	{
		river = GetComponent<WaterRiver>();
	}

	void OnDisable()
	{
		platform.SetActive(true);
	}

	void LateUpdate()
	{
		if (river.planes.Count == 0)
		{
			platform.SetActive(true);
			return;
		}

		var inits = Camera.main.WorldToScreenPoint(river.init.position);
		var ends = Camera.main.WorldToScreenPoint(river.end.position);
		var init2s = Camera.main.WorldToScreenPoint(platform.lineOrigin.position);
		var end2s = Camera.main.WorldToScreenPoint(platform.lineEnd.position);

		var right = platform.transform.right * width * 0.5f;
		// The end with the smaller screen x gets the -right offset and the other gets +right, so
		// the widening follows screen order rather than which end is the origin.
		if (init2s.x <= end2s.x)
		{
			init2s = Camera.main.WorldToScreenPoint(platform.lineOrigin.position - right);
			end2s = Camera.main.WorldToScreenPoint(platform.lineEnd.position + right);
		}
		else
		{
			init2s = Camera.main.WorldToScreenPoint(platform.lineEnd.position - right);
			end2s = Camera.main.WorldToScreenPoint(platform.lineOrigin.position + right);
		}

		var lineIntersect = Utiles.IntersectLine2(inits, ends, init2s, end2s);

		// IntersectLine2 reports "no crossing" as float.MinValue in x, and that is the only case
		// tested here.
		if (lineIntersect.x != float.MinValue)
		{
			platform.SetActive(false);
		}
		else
			platform.SetActive(true);
	}

	public void OnDrawGizmos()
	{
		if (!platform)
			return;
		
		var init2s = Camera.main.WorldToScreenPoint(platform.lineOrigin.position);
		var end2s = Camera.main.WorldToScreenPoint(platform.lineEnd.position);
		Gizmos.color = Color.magenta;

		var right = platform.transform.right * width * 0.5f;
		if (init2s.x <= end2s.x)
		{
			Gizmos.DrawLine(platform.lineOrigin.position - right, platform.lineEnd.position + right);
		}
		else
		{
			Gizmos.DrawLine(platform.lineEnd.position - right, platform.lineOrigin.position + right);
		}
	}
}
