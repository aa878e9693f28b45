/*
 * Moves its parent object each frame along a camera-relative path: while an object on layer 9 is
 * inside its trigger, or after a flight has started with canReturn false, it sinks away from the
 * camera ever faster; with canReturn set it drifts back the other way, slowing until its flight
 * time reaches zero.
 */
using UnityEngine;

public class Barrilete : MonoBehaviour {
    public bool canReturn;
    public float flyTime = 5f;

    [HideInInspector]
    public bool player;

    private float currentFlyTime;

    /// <summary>
    /// The setter does not assign a position; it translates the parent by the given value, so each
    /// write is a relative step.
    /// </summary>
    private Vector3 position
    {
        get
        {
            return this.transform.parent.position;
        }
        set
        {
            this.transform.parent.Translate(value);
        }
    }

    void Awake()
    {
    }

	void LateUpdate () 
    {
	    if(player || (this.currentFlyTime > 0 && !this.canReturn))
        {
            this.currentFlyTime += Time.deltaTime;
            // The step grows with accumulated time: after 2 seconds, a 0.02 s frame moves 0.02 × 2
            // = 0.04 along the direction.
            this.position = (Vector3.down + Camera.main.transform.forward) * Time.deltaTime * this.currentFlyTime;
        }
        else if(canReturn)
        {
            this.currentFlyTime = Mathf.Max(0, this.currentFlyTime - Time.deltaTime);
            this.position = (Vector3.up - Camera.main.transform.forward) * Time.deltaTime * this.currentFlyTime;
        }
	}

    void OnTriggerEnter(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            this.player = true;
        }
    }

    void OnTriggerExit(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            this.player = false;
            PlayerDot.instance.RemovePlatform();
        }
    }
}
