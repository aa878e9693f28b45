/*
 * Fades a renderer's material in, holds it for a random time, fades it out, then calls
 * ShowFloatingText on the CheckpointAnimator. Awake makes the material instance fully transparent
 * and sets its render queue. Show is an IEnumerator, so it must run as a coroutine for its yields
 * to wait frames.
 */
using UnityEngine;
using System.Collections;

namespace CheckpointAnimation
{
    public class FloatingText : MonoBehaviour 
    {
        public float alphaTime;
        public int queue = 2999;
        public float minShowTime;
        public float maxShowTime;
        
        private Material mat;

        public void Awake()
        {
            this.mat = this.GetComponent<Renderer>().material;
            Color col = this.mat.color;
            col.a = 0f;
            this.mat.color = col;
            this.mat.renderQueue = this.queue;
        }
        
        public IEnumerator Show(CheckpointAnimator controller)
        {
            Color col = mat.color;
            float alpha = 0f;
            
            while (alpha < 1f)
            {
              // Each frame adds deltaTime / alphaTime, so a fade lasts about alphaTime seconds;
              // with alphaTime 0.5 at 60 fps, alpha rises by about 0.033 per frame.
              alpha = Mathf.Clamp01(alpha + (Time.deltaTime / this.alphaTime));
              col.a = alpha;
              mat.color = col;
              yield return null;
            }
            
            // Random.Range(0, 1) used as the Lerp factor picks the hold time uniformly between
            // minShowTime and maxShowTime.
            float showTime = Mathf.Lerp(minShowTime, maxShowTime, Random.Range(0f, 1f));
            yield return new WaitForSeconds(showTime);
            
            while (alpha > 0f)
            {
                alpha = Mathf.Clamp01(alpha - (Time.deltaTime / this.alphaTime));
                col.a = alpha;
                mat.color = col;
                yield return null;
            }
            
            controller.ShowFloatingText();
        }
    }
}
