using UnityEngine;

//Gestiona la actividad de un objeto -> Cuando entras un objeto se activa/desactiva
public class ObjectManager : MonoBehaviour{

	public bool activate;
	public GameObject[] objects;

	protected void OnTriggerEnter(Collider c) {
		// Only layer 9 toggles the objects; every entry applies the same activate value again.
		if(c.gameObject.layer == 9) {
			foreach(GameObject obj in objects) {
				obj.SetActive(activate);
			}
		}
	}
}
