using UnityEngine;

//Estos trocitos de piedras que hay en la caja en la que se cae el personaje y en todos lados
//Sobre todo, yo esto lo he creado para pintar cositas o crear trigger que se activen cuando detectan que están en la caja, por ejemplo en las rocas finales me crea el Sound del final, molón por si luego se modifica y así me ahorro rayadas
public class Rock : MonoBehaviour, IRespawn, IActivable
{
	//Posición inicial de las piedras
    Vector3 originalPosition;
    Vector3 originalRotation;
    public bool isRespawnable;
    Rigidbody rig;

    //Nos creamos el área de las rocas, cuando le tiras, para mover la trampita
    Vector3 pushPos;
    public Transform pushArea;

    public bool respawnAfterFall = true;		//Simplemente si se caen por fuera, las rocas, se mete por código a recolocarlas en su posición original.
	public float repositionFall = -25.0f;

	public bool stackable;						//Rocas finales, habilita las colisiones o no
	public Collider[] stackables;				//Colliders
	int count;

    public bool isActivable = true;				//Si esta roca no es interactuable no deja entrar
    
    void Awake () 
    {
        originalPosition = transform.position;
        originalRotation = transform.eulerAngles;
        rig = GetComponent<Rigidbody>();
        if (pushArea == null) pushArea = transform.FindChild("Push Collider");
        if (isRespawnable) Respawn.AddToRespawnList(this, 0);
        pushPos = pushArea.localPosition;
    }

    void LateUpdate()
    {
	    if(respawnAfterFall && transform.position.y < repositionFall) {
		    transform.position = originalPosition;
		    transform.eulerAngles = originalRotation;
		    rig.velocity = Vector3.zero;
		    rig.angularVelocity = Vector3.zero;
		}
        pushArea.forward = Camera.main.transform.parent.forward;							//Siempre se mira a la misma dirección que la cámara
    }

	//Volvemos a la posición original
    public void ReInit()
    {
        transform.position = originalPosition;
        transform.eulerAngles = originalRotation;
        pushArea.localPosition = pushPos;
    }

	//Con nuestro área de IActivable desactivamos el OnTriggerEnter del personaje de las plataformas/áreas y apartir de ahora estamos en caja. Si se nos olvida no podemos bajarnos.
    public void OnActivatorEnter()
    {
        if (!isActivable) return;
        pushPos = pushArea.localPosition;
        pushArea.position += Vector3.down * 1000;
        PlayerDot.instance.SendMessage("OnTriggerExit", pushArea.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
    }

	//Nos salimos de la caja
    public void OnActivatorRestart()
    {
        if (!isActivable) return;
        pushArea.localPosition = pushPos;
    }

	//Función interesada en la última parte del juego
	void OnTriggerEnter (Collider c) {
		if(!stackable) {
			return;
		}
		foreach(Collider col in stackables) {
			if(c.Equals(col)) {
				count++;
				pushArea.gameObject.SetActive(false);			//Desactivar
			}
		}
	}

	//Nos salimos y soltamos el volumen (función de trigger)
	void OnTriggerExit (Collider c) {
		if(!stackable) {
			return;
		}
		foreach(Collider col in stackables) {
			if(c.Equals(col)) {
				count--;
				if(count == 0) {
					pushArea.gameObject.SetActive(true);		//Activar
				}
			}
		}
	}
}
