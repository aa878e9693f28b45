// Stand-in of Camera Path (add-on): CameraPathAnimator, holding its play state and place on the path (there is no path to move along).
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour {
    public float editorPercentage;
    public float percentage;
    public bool isPlaying;

    public void Play() { isPlaying = true; }

    public void Stop() {
        isPlaying = false;
        percentage = 0f;
    }

    public void Seek(float value) { percentage = Mathf.Clamp01(value); }
}
