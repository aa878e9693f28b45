using UnityEngine;

//Esta clase determina el objeto girante, en caso de ser afectado por el jugador, que hace avanzar al jugador. Funciona con la magdalena del mecanismo de la biblioteca por ejemplo
public class Mechanism : MechanismBase
{
	[HideInInspector]
	public Vector3 startPosition;				//Posición 3D del objeto en el espacio, antes de moverlo
	[HideInInspector]
	public Vector3 endPosition;					//Posición 3D del final de la trayectoria al moverlo horizontalmente debido a la acción del jugador
	public Transform endTransform;				//Posición 3D del objeto en el espacio despues de moverlo (avanza en horizontal)
	public bool isAtLimit = false;				//Si ha alcanzado el límite del desplazamiento
	public bool hasPlatform = false;			//Tiene plataforma para caminar

	public float returnDelay = 0f;              //Delay antes de regresar a su posición inicial
	public MechanismSoundPlayer SoundPlayer;	//Controlar el sonido de rotación de la palanca/magdalena
	private float currentReturnDelay = 0f;      // Cuando llegamos a 0 regresa
	private MechanismBase[] bases;				//Copia de los mecanismos que tiene este mismo objeto, para habilitarlos todos a la vez.
		
	private Vector3 lastPos;                    //La lastPos, la timeToPause y cam pertenecen al sonido de la palanca -> si estamos moviendo mucho la palanca activa el sonido y lo mismo si no.
	private float timeToPause = 0f;
	private Transform cam;
	private bool oneFrame = false;

	public bool isGrabbed = true;               //La magdalena está equipada o no. Es decir el jugador la está moviendo o no es de al lado. Variable esencial
	public bool returnToStart = true;           //En el ejercicio de la flor, las magdalenas no tienen que volver a la posición inicial. En el de la biblioteca sí

	public bool limitDisplacement = true;       //Que limita el desplazamiento de la magdalena una vez llegada a cierta distancia no se puede desplazar más.

	public float returnSpeed = 1.0f;            //Velocidad de retorno (hacia su posición inicial si no están equipadas o es de al lado)

	public float pauseAfterSeconds = 0.25f;     //Tiempo del sonido de la magdalena rotando

	[Range(0.0f, 0.5f)]
	public float minPauseDistance = 0.02f;      //Desplazamiento mínimo por frame a partir del cual suena el arrastre
	Platform[] platforms = new Platform[0];     //Plataforma en el caso de que tenga. platforms esta del mecanismo de biblioteca, no en el de las flores.

	///Crea el punto final si no existe y lo coloca en la posición del objeto
	public void GenerateEndPoint(){
		if(!endTransform){
			endTransform = new GameObject("EndPoint").transform;
		}
		endTransform.parent = transform;
		endTransform.position = transform.position;
	}

	//Cuando iniciamos un nuevo juego no tenemos posición inicial, como nuevo accionamiento de todo
	void OnEnable(){
		lastPos = transform.position;
		currentReturnDelay=0;
		timeToPause = pauseAfterSeconds;
		foreach (MechanismBase mec in bases) {
			mec.enabled = true;
		}
	}

	//Cuando salgo de la escena, vuelvo a deshabilitar todo
	void OnDisable(){
		if (platforms.Length>0) {
			foreach (Platform platform in platforms) {
					platform.SetActive (false);
			}
		}
	}

	//Iniciamos todas las variables en este método
	void Awake(){
		cam=Camera.main.transform.parent;
		startPosition = transform.position; 							//Vector 3 con la posición de inicio
		endPosition = endTransform.position;							//Vector 3 con la posición del EndPoint
		if (hasPlatform) {												//Si tiene plataforma -> Cogemos de todos los hijos que tenga y de todos los tipos el componente Platform que sea (el objeto)
			platforms = GetComponentsInChildren<Platform>();
		}
		bases = GetComponents<MechanismBase>();
		currentReturnDelay = 0;
		timeToPause = pauseAfterSeconds;
	}

	//Cuando aterriza al suelo -> La posición inicial se pone a la altura y profundidad actuales del objeto y la final se toma del EndPoint. Esto es útil si la caja no está bien ajustada o algo asi.
	public void SetInitialPositions(){
		Vector3 start = startPosition;
		start.y = transform.position.y;
		start.z = transform.position.z;
		startPosition = start;
		endPosition = endTransform.position;
		
		currentReturnDelay = -1;
		isAtLimit = false;
	}

	//Esto sirve si el último sonido se quedó pillao y no ha parado... nosotros lo detenemos, esto ya está en el soundplayer, el Stop, aquí simplemente le hacemos una llamada a la función
	public void MuteTimerSound(){
		if (SoundPlayer){
			SoundPlayer.MuteTimerSound();
		}
	}

	void FixedUpdate(){
		if(!isGrabbed) {
			if (returnToStart && DelayEnded()) {					//Mientras no tenga delay y no esté equipada se mueve hacia la posición inicial a una velocidad determinada por el parámetro de la magdalena
				if (SoundPlayer) SoundPlayer.PlayTimingSound();
				transform.position = Vector3.MoveTowards(transform.position, startPosition, returnSpeed * Time.deltaTime);	//Recorrido normal hacia el startpoint.
				isAtLimit = false;
				if ((transform.position - startPosition).sqrMagnitude == 0){ // Si llego a la posición inicial el mecanismo se deshabilita y se para el sonido
					transform.position = startPosition;
					enabled = false;
					if (SoundPlayer) SoundPlayer.StopSound();
				}
			}		
			if (enabled && currentReturnDelay>0) if (SoundPlayer) SoundPlayer.PlayTimingSound();		//Si sigue habilitada y aún está esperando el delay -> sonido de temporizador.
			oneFrame = true;
		}
		else if(limitDisplacement) {
				float start = cam.InverseTransformPoint(startPosition).x;				//Calculamos la posición con las rotaciones para saber qué tramo lleva recorrido.
				float end = cam.InverseTransformPoint(endPosition).x;
				float pos = cam.InverseTransformPoint(transform.position).x;
				
				if(end > start) {
					if(end < pos) {
						transform.position = endPosition;							//Movimiento de un punto a otro
						isAtLimit = true;		//Ha llegado al limite del desplazamiento
						if (SoundPlayer) SoundPlayer.StopSound();
					}
				}
				else if(end > pos) {
						transform.position = endPosition;
						isAtLimit = true;
						if (SoundPlayer) SoundPlayer.StopSound();
				}
           
			currentReturnDelay = returnDelay;			//Delay que podemos cambiar en el editor. Esperamos a volver a la posición de inicio.

			//Sonido aquí gestionamos algo que comenté arriba, si nos movemos mucho el sonido se activa si no se para.
			Vector3 curPos = transform.position;
			float deltaAbs = (curPos - lastPos).magnitude;

			if (deltaAbs > minPauseDistance && !oneFrame){
				timeToPause=0;
				if (SoundPlayer) SoundPlayer.PlayGrabbedSound();
			}else{
				if (oneFrame){
					timeToPause = pauseAfterSeconds;
					oneFrame = false;
				}
				timeToPause+=Time.deltaTime;
				if (timeToPause >= pauseAfterSeconds && SoundPlayer){
					SoundPlayer.StopSound();
				}
			}
			lastPos = curPos;

        }
		endTransform.position = endPosition;
	}

	void LateUpdate () {
		if (platforms.Length > 0) {
			if ((startPosition - transform.position).sqrMagnitude > 0.0f) {
				foreach (Platform platform in platforms) {
					platform.SetActive (false);						//Desactivamos la plataforma mientras no esté en su posición inicial
				}
			}
			else {
				foreach (Platform platform in platforms) {
					platform.SetActive (true);
				}
			}
		}
    }

	//Si hay un delay, reducimos este parámetro hasta llegar a 0 y regresar a la posición inicial.
	private bool DelayEnded(){
		currentReturnDelay -= Time.deltaTime;
		return currentReturnDelay <= 0;
	}
	
	public bool delayed{
		get{
			return currentReturnDelay>0;
		}
	}

	public bool pause{
		get{
			return timeToPause>=pauseAfterSeconds;
		}
	}
}
