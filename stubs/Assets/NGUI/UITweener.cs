// Stand-in of NGUI (add-on): UITweener, the base of the tweens; a play jumps straight to its end (nothing is animated over time).
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public int tweenGroup = 0;
    public float tweenFactor = 0f;

    public void Play(bool forward) { Sample(forward ? 1f : 0f); }

    public void Sample(float factor) {
        tweenFactor = Mathf.Clamp01(factor);
        OnUpdate(tweenFactor);
    }

    protected abstract void OnUpdate(float factor);
}
