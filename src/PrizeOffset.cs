/*
 * Eases this object's local scale and position between a from pose and a to pose over lerpTime
 * unscaled seconds, then snaps to the exact pose and disables itself. The editor buttons copy the
 * current transform into either pose or apply one.
 */
using UnityEngine;

public class PrizeOffset : MonoBehaviour
{
    public Vector3 fromSize;
    public Vector3 fromPos;
    public Vector3 toSize;
    public Vector3 toPos;
    public float lerpTime;

    bool to;
    float currentTime = 1f;

	void Awake ()
    {
        enabled = false;
        currentTime = 1f;
	}
	
	void Update ()
    {
        currentTime = Mathf.Clamp01(currentTime + Time.unscaledDeltaTime / lerpTime);

        // Lerps from the current value with a growing t, so the motion eases out and lands on the
        // target when t reaches 1.
        transform.localScale = Vector3.Lerp(transform.localScale, to? toSize : fromSize, currentTime);
        transform.localPosition = Vector3.Lerp(transform.localPosition, to ? toPos : fromPos, currentTime);

        if (currentTime >= 1f)
        {
            enabled = false;
            if (to) SetTo();
            else SetFrom();
        }
    }

    public void To()
    {
        to = true;
        enabled = true;
        // Mirrors progress so a reversal resumes where it stands: reversing at 0.3 starts at 0.7,
        // and from rest 1 becomes 0 for a full run.
        currentTime = 1f - currentTime;
    }

    public void From()
    {
        to = false;
        enabled = true;
        currentTime = 1f - currentTime;
    }

    [EditorButton]
    void CopyTo()
    {
        toSize = transform.localScale;
        toPos = transform.localPosition;
    }

    [EditorButton]
    void CopyFrom()
    {
        fromSize = transform.localScale;
        fromPos = transform.localPosition;
    }

    [EditorButton]
    void SetTo()
    {
        transform.localScale = toSize;
        transform.localPosition = toPos;
    }

    [EditorButton]
    void SetFrom()
    {
        transform.localScale = fromSize;
        transform.localPosition = fromPos;
    }
}
