/*
 * Adds up how far the Camera3D position moves while an object on layer 9 is inside its trigger,
 * and once the total reaches maxUse it calls OnActivatorEnter on every IActivable found on the
 * activables objects. Counting runs only while the component is enabled, which the trigger events
 * switch, and it stays off after firing until ReInit. ReInit resets the count and, if it had
 * fired, calls OnActivatorRestart on the same scripts.
 */
using UnityEngine;
using System.Collections.Generic;

public class CounterUseOfAcelerometer : MonoBehaviour, IRespawn {
    public GameObject[] activables;
    public float maxUse = 10f;
    public bool respawnable = true;
    
    private Camera3D cam;
    private float currentUse;
    private Vector2 previusAngle;
    private bool activated;
    private bool playerInside;
    List<IActivable> activableScripts = new List<IActivable>();

    private void Awake()
    {
        foreach(GameObject go in this.activables)
        {
            // Duplicates are skipped, so a component reached twice is only called once per event.
            IActivable[] acts = go.GetComponents<IActivable>();
            foreach(IActivable a in acts)
            {
                if(!this.activableScripts.Contains(a))
                    this.activableScripts.Add(a);
            }
        }

        this.cam = Camera.main.GetComponent<Camera3D>();
        this.enabled = false;
        if(this.respawnable)
            Respawn.AddToRespawnList(this);
    }
	
	private void Update()
    {
        // Adds the x and y change since the last frame; a move from (0,0) to (0.3,-0.2) adds 0.3 +
        // 0.2 = 0.5.
        this.currentUse += Mathf.Abs(this.cam.position.x - this.previusAngle.x) + Mathf.Abs(this.cam.position.y - this.previusAngle.y);
        this.previusAngle = this.cam.position;
        
        if(this.currentUse >= this.maxUse)
        {
            Activate();
        }
    }

    public void Activate()
    {
        this.enabled = false;
        this.activated = true;
        foreach(IActivable a in this.activableScripts)
        {
            a.OnActivatorEnter();
        }
    }

    void OnTriggerEnter(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            playerInside = true;
            if(this.activated)
                return;

            this.enabled = true;
            // Resetting the baseline on entry keeps camera motion from before entry out of the
            // count.
            this.previusAngle = this.cam.position;
        }
    }

    void OnTriggerExit(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            playerInside = false;
            this.enabled = false;
        }
    }

    #region IRespawn implementation
    public void ReInit ()
    {
        this.currentUse = 0f;
        this.previusAngle = this.cam.position;
        if(this.activated)
        {
            foreach(IActivable a in this.activableScripts)
            {
                a.OnActivatorRestart();
            }
        }
        this.activated = false;
        // Counting resumes at once if the object is still inside the trigger.
        this.enabled = playerInside;
    }
    #endregion
}
