/*
 * Pulses the emission intensity of the renderer's second material between 0 and 1, taking emitTime
 * seconds per ramp. It starts dark and disabled until CheckpointAnimator enables it.
 */
using UnityEngine;

namespace CheckpointAnimation {
    public class EmissionPart : MonoBehaviour {
        private static int emissionIntensity;
        public float emitTime = 0;

        private Material mat;
        private float currentIntensity;

        private float emitDir = 1;

        public void Awake() {
            emissionIntensity = Shader.PropertyToID("_EmissionIntensity");
            // Renderer.materials returns per-renderer instances, so this pulse does not change
            // other objects that share the material.
            mat = GetComponent<Renderer>().materials[1];

            mat.SetFloat(emissionIntensity, 0);
            enabled = false;
        }

        public void Update() {
            // With emitTime 2, each second moves the intensity by 0.5 in the current direction.
            currentIntensity = Mathf.Clamp01(currentIntensity + Time.deltaTime / emitTime * emitDir);

            mat.SetFloat(emissionIntensity, currentIntensity);

            // The direction flips at either clamped end, so the intensity ramps up and down
            // without stopping.
            if(currentIntensity <= 0 || currentIntensity >= 1) {
                emitDir *= -1;
            }
        }
    }
}
