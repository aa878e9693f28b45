/*
 * Swaps which of two camera-position objects is active when a player (layer 9) or activator (layer
 * 13) collider enters this box trigger, and, with returnOnExit, swaps back on leaving. A swap can
 * shift the static level part counter, turn a rotating platform to the new camera rotation and
 * make it the player's platform, stop the player and move them here, and store this spot as the
 * respawn point.
 */
using UnityEngine;

/// <summary>
/// Be sure to uncheck "Cast Shadows" and "Receive Shadows" in the mesh renderers of the nextCameraPosition object.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class CameraTransition : MonoBehaviour {

	public bool forward = true;
    public bool stopPlayer = true;
	public bool savePlayerPosition = true;
	public bool incrementLevelPart = true;
	public GameObject prevCameraPosition;
	public GameObject nextCameraPosition;
	public Transform rotablePlatform;
	public bool deshabilitar;
	public bool triggerByPlayer = true;
	public bool returnOnExit;
	public bool triggerByActivator;
	
	void OnTriggerEnter(Collider c)
	{
		if (!enabled) {
			return;
		}

		if((triggerByPlayer && c.gameObject.layer == 9) || (triggerByActivator && c.gameObject.layer == 13))
			PlayerEnter();
	}
	
	void OnTriggerExit(Collider c)
	{
		if (!enabled) {
			return;
		}

		if((triggerByPlayer && c.gameObject.layer == 9) || (triggerByActivator && c.gameObject.layer == 13))
			PlayerExit();
	}

	public void PlayerEnter ()
	{
		// Entry acts only while the previous position is active, so repeat entries do nothing
		// until an exit has swapped back.
		if(prevCameraPosition.activeSelf)
		{
			prevCameraPosition.SetActive(false);
			nextCameraPosition.SetActive(true);
			
			if(incrementLevelPart){
				if(forward)
					LevelController.CURRENT_PART++;
				else
					LevelController.CURRENT_PART--;
			}
			if(rotablePlatform){
                rotablePlatform.rotation = nextCameraPosition.transform.rotation;
				PlayerDot.instance.platform = PlayerDot.GetPlatform(rotablePlatform); 
			}
			
			if(stopPlayer){
				PlayerDot.instance.activate = false;
				PlayerDot.instance.Reposition(transform.position);
			}
			if(savePlayerPosition){
				Respawn.initialPosition = transform.position;
			}
			
			if(deshabilitar)
				enabled = false;
		}
	}

	public void PlayerExit ()
	{
		// Exit mirrors entry with the counter moving the other way, so with forward set an entry
		// and then an exit leave CURRENT_PART where it was (3 → 4 → 3).
		if(returnOnExit && nextCameraPosition && nextCameraPosition.activeSelf)
		{
			prevCameraPosition.SetActive(true);
			nextCameraPosition.SetActive(false);
			
			if(incrementLevelPart){
				if(!forward)
					LevelController.CURRENT_PART++;
				else
					LevelController.CURRENT_PART--;
			}
			if(rotablePlatform){
				rotablePlatform.rotation = prevCameraPosition.transform.rotation;
				PlayerDot.instance.platform = PlayerDot.GetPlatform(rotablePlatform); 
			}
			
			if(stopPlayer){
				PlayerDot.instance.activate = false;
				PlayerDot.instance.Reposition(transform.position);
			}
			if(savePlayerPosition){
				Respawn.initialPosition = transform.position;
			}
			
			if(deshabilitar)
				enabled = false;
		}
	}
	
	void OnDrawGizmos(){
		if (!enabled) {
			return;
		}

		BoxCollider c = GetComponent<BoxCollider>();
		Color color = Color.blue;
		color.a = 0.5f;
		Gizmos.color = color;
		// The gizmo matrix puts the cube in this object's local space, so the collider's center
		// and size line up with the trigger box in the scene view.
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
		if(c){
			Gizmos.DrawCube(Vector3.zero+c.center, c.size);
		}else{
			Gizmos.DrawCube(Vector3.zero, Vector3.one);
		}
	}
}
