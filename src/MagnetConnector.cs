/*
 * Answers whether the camera ray through this connector's point hits this same connector's
 * collider. Each instance gets a random id, and a hit counts only when its MagnetConnector carries
 * that id.
 */
using UnityEngine;

public class MagnetConnector : MonoBehaviour {
	public Transform connector;
	public LayerMask mask;

	private int id;
	private bool connected;

	void Awake () {
		id = Random.Range(0, int.MaxValue);
	}

	public bool CheckConnection() {
		var screenPoint = Camera.main.WorldToScreenPoint(connector.position);
		var ray = Camera.main.ScreenPointToRay(screenPoint);

		// RaycastAll returns every hit along the ray rather than only the nearest, so colliders in
		// front of the connector do not block the match.
		var hits = Physics.RaycastAll(ray, float.PositiveInfinity, mask);
		foreach(var h in hits) {
			var m = h.collider.GetComponent<MagnetConnector>();
			if(m && m.id == this.id) {
				return true;
			}
		}
		return false;
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(connector.position, 0.1f);
	}
}
