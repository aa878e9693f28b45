/*
 * Shows the highlight help UI if the player stays helpTime seconds after entering triggerEnter,
 * and cancels that on reaching triggerExit or, when none is set, on any exit event.
 */
using UnityEngine;

public class ShowHighlight : MonoBehaviour, ITriggerIdentifier {
    public IdentifyTrigger triggerEnter;
    public IdentifyTrigger triggerExit;
	public float helpTime = 30f;

    void Awake() {
        triggerEnter.AddTriggerIdentifier(this);
        if(triggerExit != null)
            triggerExit.AddTriggerIdentifier(this);
	}

    public void Identify(IdentifyTrigger c, bool enter) {
        if (enter) {
            // Any entry other than triggerEnter comes from the exit trigger, so it cancels the
            // pending ShowUI.
            if (c.Equals(triggerEnter))
                Invoke("ShowUI", helpTime);
            else
                CancelInvoke();
        }
        else {
            if (triggerExit == null)
                CancelInvoke();
        }
    }

    void ShowUI() {
        ShowHighlightUI.Show();
    }

    void OnDrawGizmos() {
        BoxCollider b1 = triggerEnter.GetComponent<BoxCollider>();
        BoxCollider b2 = triggerExit != null ? triggerExit.GetComponent<BoxCollider>() : null;
        if(b1) {
            Gizmos.color = Color.green;
            Gizmos.matrix = Matrix4x4.TRS(b1.transform.position, b1.transform.rotation, b1.transform.lossyScale);
            // The matrix puts the box in the collider's own space, so center and size are drawn
            // unchanged.
            Gizmos.DrawWireCube(Vector3.zero + b1.center, b1.size);
        }
        if (b2) {
            Gizmos.color = Color.red;
            Gizmos.matrix = Matrix4x4.TRS(b2.transform.position, b2.transform.rotation, b2.transform.lossyScale);
            Gizmos.DrawWireCube(Vector3.zero + b2.center, b2.size);
        }
    }
}
