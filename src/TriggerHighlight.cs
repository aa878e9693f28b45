/*
 * Starts the CameraHighlight when an object on layer 9 enters, once unless onlyOnce is cleared.
 */
using UnityEngine;

public class TriggerHighlight : MonoBehaviour {
	public CameraHighlight highlight;
    public bool onlyOnce = true;

    void OnTriggerEnter(Collider c) {
        if (!this.enabled)
            return;
		if (c.gameObject.layer == 9) {
			highlight.Highlight();
            enabled = !onlyOnce;
        }
	}
}
