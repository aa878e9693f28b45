using UnityEngine;

[RequireComponent (typeof(Barrilete))]
public class BarrileteAcelerometro : MonoBehaviour {
	private Barrilete barrilete;
	public bool controlable = true;
	public float barrileteControl = 10f;
	public float returnSpeed = 5.0f;
	
	private Vector3 startPosition;
	private Vector3 position {
		get {
			return transform.parent.position;
		}
		
		set {
			transform.parent.Translate(value);
		}
	}
	
	void Awake () {
		barrilete = GetComponent<Barrilete>();
		startPosition = position;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(controlable && barrilete.player){
			// The tilt moves along the camera's right axis and scales by frame time, so the
			// steering speed holds steady across frame rates.
			position = Camera.main.transform.right * Input.acceleration.x * barrileteControl * Time.deltaTime;
		}else{
			startPosition.y = position.y;
			// The start point takes the current height, so the return pulls only horizontally
			// and never fights vertical motion of the parent.
			position = (startPosition - position).normalized * returnSpeed * Time.deltaTime;
		}
	}
	
}
