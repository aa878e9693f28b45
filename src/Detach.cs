using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(RepositionOnDeath))]

/*
 * - Solo una layer de detachLayer por defecto
 * - HAS DE PONER DE REESPAWN --> LOCAL EN TRUE
 * - A los objetos que puedan pinchar el objeto cuando se despega es necesario ponerles activacion de la fisica y CCD tambien.
 */

//Este scrip se le pone a cada Lámpara, hace que se despegue si se pisa con el personaje o con una trigger ponible, o por gravedad.
public class Detach : MonoBehaviour, IRespawn{

	//Variables de interacción activables
	public bool reposition = true;
	public bool triggerByActivator;
	public bool triggerByGround = true;
	public bool triggerByCollider;
	public bool useTrigger = true;

	//Collider que puede ser puesto para que detache si el colisiona con algo
	public Collider triggerCollider;
	public int detachLayer = 20;

	
	//Que parent tenía el objeto
	Transform prevParent;
	//En Unity es necesario que el objeto tenga estos rigidbody y collider, si no no funciona.
	Rigidbody rig;
	Collider col;
	int prevLayer;

	//Fuerza de cuando se desprende
	[Tooltip("Fuerza con la que se empuja al objeto al desprenderse")]
	public Vector3 detachForce;

	public bool detached{
		get{
			return !enabled;
		}
	}

	//Al añadir el componente en el editor dejamos el rigidbody cinemático, el collider como trigger y el reposicionado en local.
	void Reset(){
		Rigidbody rig = GetComponent<Rigidbody>();
		rig.isKinematic = true;
		Collider col = GetComponent<Collider>();
		col.isTrigger = true;
		RepositionOnDeath repo = GetComponent<RepositionOnDeath>();
		repo.local = true;
	}

	void Awake () {
		prevParent = transform.parent;
		rig = GetComponent<Rigidbody>();
		col = GetComponent<Collider>();
		prevLayer = gameObject.layer;

		Respawn.AddToRespawnList(this, 0);
	}

	//Cuando pasamos por la layer del trigger
	void OnTriggerEnter (Collider c) {
		if(!useTrigger || detached) {
			return;
		}
		if((triggerByGround && c.gameObject.layer==10) ||
		   (triggerByActivator && c.gameObject.layer==13) ||
		   (triggerByCollider && c.Equals(triggerCollider))) {
				DetachFromParent ();
		}
	}

	//Nos desprendemos de nuestro parent. Pasamos a ser parent de la instancia del juego, RuntimeObject
	public void DetachFromParent () {
		enabled = false;
		transform.parent = RuntimeObjectHolder.instance;
		rig.isKinematic = false;
		col.isTrigger = false;
		gameObject.layer = detachLayer;
		rig.AddForce(detachForce/Time.deltaTime);
		rig.AddTorque(Random.insideUnitSphere * 10.0f);
	}

	//Contrato con interfaz respawnable: volvemos a colgar el objeto de su parent original.
	public void ReInit () {
		if(!reposition)
			return;
		enabled = true;
		transform.parent = prevParent;
		rig.isKinematic = true;
		col.isTrigger = true;
		gameObject.layer = prevLayer;
	}
}
