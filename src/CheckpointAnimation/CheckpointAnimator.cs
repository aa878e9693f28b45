/*
 * Stays disabled until OnStart, which starts every floating fragment and enables the emission
 * parts. Each fragment is handed this animator so it can report back through OnStartEnd. When that
 * countdown reaches zero, one floating text is shown, picked at random but never the same as the
 * last pick when there is more than one.
 */
using UnityEngine;

namespace CheckpointAnimation {
    public class CheckpointAnimator : MonoBehaviour {

        public FloatingPart[] floatingFragments;
        public FloatingText[] floatingFragmentText;
        public EmissionPart[] emissionFragments;

        int floatingPartsCount;
        int lastText = -1;

        void Awake() {
            enabled = false;
        }

        public void OnStart() {
            enabled = true;
            // The count is reset on each OnStart, so a rerun waits for every fragment again.
            floatingPartsCount = floatingFragments.Length;

            for(int i = 0, max = floatingFragments.Length; i < max; i++) {
                floatingFragments[i].StartMoving(this);
            }

            for(int i = 0, max = emissionFragments.Length; i < max; i++) {
                emissionFragments[i].enabled = true;
            }
        }

        public void OnStartEnd() {
            floatingPartsCount--;

            // Using <= 0 means any extra report after the count reaches zero shows another text.
            if(floatingPartsCount <= 0) {
                ShowFloatingText();
            }
        }

        public void ShowFloatingText() {
            int l = floatingFragmentText.Length;

            if(l == 0) {
                return;
            }

            if(l == 1) {
                StartCoroutine(floatingFragmentText[0].Show(this));
            }
            else {
                int ft = Random.Range(0, l);
                // This rerolls until the pick differs from the last one, which ends because there
                // are at least two choices here.
                while(ft == lastText) {
                    ft = Random.Range(0, l);
                }

                StartCoroutine(floatingFragmentText[ft].Show(this));
                lastText = ft;
            }
        }
    }
}
