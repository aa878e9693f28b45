// Stand-in of NGUI (add-on): UIPlayTween, playing the tweens of its target at once and running its onFinished delegates on the next frame, as the tweens end; the game's copy also answers IActivable.
using System.Collections;
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour, IActivable {
    public GameObject tweenTarget;
    public int tweenGroup = 0;
    public Direction playDirection = Direction.Forward;
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    GameObject target { get { return tweenTarget == null ? gameObject : tweenTarget; } }

    UITweener[] Tweens() {
        var found = new List<UITweener>();
        foreach (UITweener tw in target.GetComponents<UITweener>())
            if (tw.tweenGroup == tweenGroup) found.Add(tw);
        return found.ToArray();
    }

    public void Play(bool forward) {
        GameObject go = target;
        if (!go.activeInHierarchy) {
            if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
            go.SetActive(true);
        }

        // Play(false) runs the other way from playDirection; Toggle turns each tween towards its other end.
        Direction dir = forward ? playDirection : (Direction)(-(int)playDirection);
        bool endedForward = dir != Direction.Reverse;
        foreach (UITweener tw in Tweens()) {
            bool fw = dir == Direction.Toggle ? tw.tweenFactor < 1f : dir == Direction.Forward;
            tw.Play(fw);
            endedForward = fw;
        }

        if (gameObject.activeInHierarchy) StartCoroutine(Finish(go, endedForward));
        else Finished(go, endedForward);
    }

    // Frames pass whatever the time scale, so a paused screen gets its onFinished too.
    IEnumerator Finish(GameObject go, bool endedForward) {
        int frame = Time.frameCount;
        while (Time.frameCount == frame) yield return null;
        Finished(go, endedForward);
    }

    void Finished(GameObject go, bool endedForward) {
        EventDelegate.Execute(onFinished);
        if ((endedForward && disableWhenFinished == DisableCondition.DisableAfterForward) || (!endedForward && disableWhenFinished == DisableCondition.DisableAfterReverse))
            go.SetActive(false);
    }

    // Puts the tweens where a play in the given direction would start: forward at their "from", otherwise at their "to".
    public void ResetToBeginning(bool forward) {
        foreach (UITweener tw in Tweens()) tw.Sample(forward ? 0f : 1f);
    }

    public void OnActivatorEnter() { Play(true); }

    public void OnActivatorRestart() { ResetToBeginning(true); }
}
