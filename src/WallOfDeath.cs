/*
 * Runs a wall out and back once each time its Switch turns on: it moves at speed toward the child
 * named MoveTo, then back to where it started, and stops there. Awake requires a MoveTo child and
 * a Switch on switches.
 */
using UnityEngine;

public class WallOfDeath : MonoBehaviour 
{
    public Transform switches;
    public float speed;

    private Vector3 initialPosition;
    private Vector3 moveToPosition;
    private Switch activator;
    private bool movingTowards;
    private bool moving;
    private bool switchWasOn;

    void Awake()
    {
        this.initialPosition = this.transform.position;
        this.moveToPosition = this.transform.Find("MoveTo").position;
        this.activator = this.switches.GetComponent<Switch>();
    }

    void Update()
    {
        // Only the switch turning on starts a run, so a latched switch does not restart it.
        if(this.activator.activated && !this.switchWasOn)
        {
            movingTowards = true;
            moving = true;
        }
        this.switchWasOn = this.activator.activated;

        if(this.moving)
        {
            var target = this.movingTowards ? moveToPosition : initialPosition;

            var t = target - this.transform.position;
            var direction = t.normalized;
            var movement = direction * this.speed * Time.deltaTime;
            // This is the distance left after this frame's step; at 0.1 or less, the step is
            // stretched to land exactly on the target. With 0.5 left and a 0.45 step, 0.05
            // remains, so the step becomes 0.5 and the leg ends.
            var remainingDistance = t.magnitude - movement.magnitude;
            
            if(remainingDistance <= 0.1f)
            {
                remainingDistance += movement.magnitude;
                movement = direction * remainingDistance;

                if(this.movingTowards)
                    this.movingTowards = false;
                else
                    this.moving = false;
            }

            this.transform.Translate(movement, Space.World);
        }
    }
}
