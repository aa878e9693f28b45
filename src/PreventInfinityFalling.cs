using UnityEngine;

//Sirve para que el jugador no se caiga por los huecos entre las rocas.

//Cuando el jugador pasa de los límites izquierdo o derecho, si hay algo sólido al otro lado, este objeto (del tamaño del jugador) se coloca junto al límite para hacer de suelo; si no, vuelve a su posición original.
public class PreventInfinityFalling : MonoBehaviour {

	public LayerMask mask;
	public Transform left;
	public Transform right;

	Transform cam;
	Transform player;

	/// <summary>
	/// The blocker is scaled to this diameter in world units; radius is half of it.
	/// </summary>
	const float playerDiameter = 1.2f;
	float playerRadious = 0.6f;

	Vector3 originalPosition;

	void Start () {
		cam = Camera.main.transform;
		player = PlayerDot.instance.transform;
		originalPosition = transform.localPosition;
		// Unparented briefly so localScale sets a world size not bent by parent scale.
		Transform parent = transform.parent;
		transform.parent = null;
		transform.localScale = Vector3.one * playerDiameter;
		transform.parent = parent;
	}

	void LateUpdate () {
		float position =cam.InverseTransformPoint(player.position).x;
		float lx = cam.InverseTransformPoint(left.position).x;
		float rx = cam.InverseTransformPoint(right.position).x;
		
		// Player past the left edge in camera x: look for solid ground beyond the right marker,
		// and the reverse below.
		if(position < lx) {
			Vector3 normal = (right.position - left.position).normalized;
			RaycastHit[] hits = Physics.RaycastAll(right.position, normal, playerDiameter, mask);
			foreach (RaycastHit hit in hits) {
				// Triggers are not ground.
				if(hit.collider.isTrigger) continue;
				// Placed one radius past the marker and one radius down so its top meets the
				// walkway height.
				transform.position = right.position + normal*playerRadious - Vector3.up*playerRadious;
				return;
			}
			// No solid hit, so the blocker goes back out of the way.
			transform.localPosition=originalPosition;
		}
		else if(position > rx) {
			Vector3 normal = (left.position - right.position).normalized;
			RaycastHit[] hits = Physics.RaycastAll(left.position, normal, playerDiameter, mask);
			foreach (RaycastHit hit in hits) {
				if(hit.collider.isTrigger) continue;
				transform.position = left.position + normal*playerRadious - Vector3.up*playerRadious;
				return;
			}
			transform.localPosition=originalPosition;
		}
	}
}
