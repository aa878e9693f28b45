using UnityEngine;


//Movemos objetos que caen a la plataforma que se ve debajo de ellos en pantalla, usando la velocidad del Rigidbody del objeto o el desplazamiento de su transform.
public class PerspectiveObject : MonoBehaviour{
	public bool transformDelta;
	public Transform checkPlatformPosition;
	Rigidbody rig;
	float lastY;
	float lastZ;
	Platform lastPlatform;
	FountainReciever reciever;
	ScaleInterpolator interpolator;

	Vector3 position{
		get{
			return transform.position;
		}
	}

	void Awake(){
		rig = GetComponent<Rigidbody>();

		reciever = GetComponent<FountainReciever>();
		lastPlatform = checkPlatformPosition.GetComponentInChildren<Platform>();
		lastZ = lastPlatform.transform.position.z;
		lastY = position.y;
		interpolator = GetComponentInChildren<ScaleInterpolator>();
	}

	//Mira plataforma
	void FixedUpdate(){
		LookForPlatform();
	}
	
	/// <summary>
	/// Moves a falling object onto whichever platform lies under it on screen along its fall this
	/// step.
	/// </summary>
	void LookForPlatform(){
		// Al ser un cast centrado en el objeto. Se coge la posición de la pantalla de objeto (input) y la posición en pantalla del objeto + velocidad*deltaTime(output).
		float deltaY = position.y - lastY;
		// Rising or still objects are never re-placed.
		if(deltaY<-0.0001f) {	//Solo si el objeto está cayendo
			Vector3 start = Camera.main.WorldToScreenPoint(position);
			// Speed from the transform's fall this step, used when transformDelta ignores the
			// Rigidbody.
			float speed = deltaY / Time.deltaTime;
			Vector3 output = position + (transformDelta? Vector3.up*speed : rig.velocity)*Time.deltaTime;
			Vector3 end = Camera.main.WorldToScreenPoint(output);
			Vector2 planeUv;
			Platform newPlatform = Platform.GetPlatformPlane(start, end, out planeUv);

			//Solo cambiamos si es otra plataforma o si la misma plataforma ha cambiado de profundidad.
			if(newPlatform != null
				&& !(newPlatform.Equals(lastPlatform) && Mathf.Approximately(lastZ, newPlatform.transform.position.z))) {
				Vector3 newPosition = PlayerDot.GetPlatformPosition(planeUv, newPlatform);
				if(interpolator != null) {
					interpolator.RefreshScale(transform.position, newPosition);
				}
				transform.position = newPosition;
				// Velocities are cleared so the old fall does not carry into the new platform.
				rig.velocity = Vector3.zero;
				rig.angularVelocity = Vector3.zero;
				lastPlatform = newPlatform;
				if(reciever != null) {
					reciever.OnPerspectiveChange();
				}
				lastZ = lastPlatform.transform.position.z;	//Guardamos la profundidad de la nueva plataforma.
			}
		}

		//Ya he mirado si hay plataforma. Actualizo la posición para el siguiente frame.
		lastY = transform.position.y;
	}
}
