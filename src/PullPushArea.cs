using UnityEngine;

//Código para mover magdalenas o flores, esta activo siempre y se habilita en el mecanismo cuando se equipa.
public class PullPushArea : MonoBehaviour{

	public bool rotate;
	public float rotationSpeed;
	public Vector3 axis;
	[HideInInspector]
	public Mechanism mechanism;
	Rigidbody rig;

	public bool canGrab = true;
	public bool canPush = true;

	public Vector3 position{
		get{
			return transform.parent.position;
		}
	}

	//Aquí, nos metemos en las características del mecanismo de la flor, el Mechanism, y pillamos sus variables para habilitar o no el rigidBody de la propia flor.
	void Awake () {
		mechanism = transform.GetComponentInParent<Mechanism>();
		rig = transform.GetComponentInParent<Rigidbody>();
	}

	//Si nos hemos equipado la flor, aplicamos esto:
	public void Translate (Vector3 translation, Space space) {
		bool canMove = true;											//La variable me indica si hay alguna otra cosa en el camino de la flor en cuestión

		float dist = 0f;
		if(rig) {
			// dist stays 0 without a Rigidbody, so no rotation happens then.
			dist = translation.magnitude;								//Si hay rigidbody, buscamos colisiones en la distancia del desplazamiento. //LO HACE QUE NO CHOQUE
			RaycastHit[] rh = rig.SweepTestAll(translation, dist);		//Va a comprobar si hay colisiones en el desplazamiento, para que no se sobrepase.
			foreach(var h in rh) {										//Para cada colisión ->
				// Triggers and the player on layer 9 do not block the move.
				if(h.collider.isTrigger || h.collider.gameObject.layer == 9)
					continue;											//Saltarme las triggers y las colisiones con el personaje.
				canMove = false;										//Y si hay algo no nos desplazamos.
				break;													//fuera del bucle
			}
		}
		if(canMove) {													//Comprueba antes de moverse que pueda moverse, y si puede mueve, si no no mueve ni gira

			//gira
			if(rotate) {
				// Rotation sign is opposite to the motion along this object's right.
				float sign = -Mathf.Sign(Vector3.Dot(translation, transform.right));
				// Angle grows with distance moved, rotationSpeed and frame time.
				transform.parent.Rotate(axis, sign*dist*rotationSpeed*Time.deltaTime, Space.World);
			}

			transform.parent.Translate(translation, space);				//Se desplaza la magdalena. Cada vez que te mueves la magdalena, me muevo yo.
			if(mechanism) {
				// Re-enabled on every move, since Mechanism disables itself on reaching home.
				mechanism.enabled = true; 									//Habilitamos el mecanismo (retorno y sonidos).
			}
		}
	}
}
