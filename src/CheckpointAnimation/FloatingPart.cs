/*
 * Drives one piece of a checkpoint animation: after StartMoving it rises to targetUp using the
 * startSpeed curve, tells the CheckpointAnimator once that the rise is over and shows its
 * particle, then bobs between targetDown and targetUp using idleSpeed. Progress on each leg is the
 * fraction of vertical distance left, so the curves are sampled from 0 at the start of a leg to 1
 * at its target. The component stays disabled, and its particle hidden, until StartMoving is
 * called.
 */
using UnityEngine;

namespace CheckpointAnimation
{
    public class FloatingPart : MonoBehaviour
    {
        public Transform targetUp;
        public Transform targetDown;
        public AnimationCurve startSpeed;
        public AnimationCurve idleSpeed;
        public GameObject particle;
        
        private Transform target;
        private AnimationCurve speedCurve;
        private float startDist;
        private bool starting;
        private bool goingUp = false;
        private CheckpointAnimator controller;
        
        public void Awake()
        {
            if(particle)
                particle.SetActive(false);
            this.enabled = false;
        }
        
        public void StartMoving(CheckpointAnimator a)
        {
            this.controller = a;
            this.starting = this.goingUp = true;
            this.target = this.targetUp;
            this.speedCurve = this.startSpeed;
            // startDist is the signed vertical gap at the start of a leg, and Update divides by
            // it; a gap under 0.001 skips straight to the next leg.
            this.startDist = this.target.position.y - this.transform.position.y;
            
            if(-0.001 < this.startDist && this.startDist < 0.001)
                ChangeTarget();

            this.enabled = true;
        }
        
        public void Update()
        {
            // d goes from 1 at the leg's start to 0 at the target: with startDist 2 and 0.5 left,
            // d is 0.25 and the curve is read at 0.75. Once the target is passed, d reaches 0 or
            // below and the leg ends.
            var d = (this.target.position.y - this.transform.position.y) / this.startDist;
            
            var movement = Time.deltaTime * speedCurve.Evaluate(1f - d);
            this.transform.Translate(0, movement * (!goingUp ? -1 : 1), 0, Space.World);
            
            if(d <= 0) ChangeTarget();
        }
        
        private void ChangeTarget()
        {
            if(starting)
            {
                starting = false;
				this.controller.OnStartEnd();
                if(particle)
                    particle.SetActive(true);
            }
            
            // goingUp still holds the old direction here, so the next target is the opposite end;
            // the flag flips afterwards.
            this.target = !goingUp ? this.targetUp : this.targetDown;
            this.speedCurve = this.idleSpeed;
            this.startDist = this.target.position.y - this.transform.position.y;
            
            goingUp = !goingUp;
        }
    }
}
