/*
 * Swaps the renderers to a transparent material and fades its alpha on notifications. OnStart
 * fades it down, while OnReturn and OnExit fade it up. Reaching full alpha, or OnEnd, puts the
 * opaque material back and resets the transparent one's alpha to 1. The fade edits the transparent
 * material itself, so OnDestroy restores its saved color.
 */
using UnityEngine;

public class TransparencyController : MonoBehaviour, INotify {
    public Renderer[] rends;
    public Material transparent;
    public Material opaque;
    public float startDelay;
    public float endDelay;
    public float alphaTime = 1f;
    public float maxAlpha = 1f;
    public float minAlpha;

    private bool hasEnded;
    private Color initColor;

	// Use this for initialization
	void Awake () {
        enabled = false;
        transparent.renderQueue = 5000;
        initColor = transparent.color;
	}
	
	// Update is called once per frame
	void Update () {
        Color c = transparent.color;
        float alpha = c.a;
        if (hasEnded)
        {
            alpha += Time.deltaTime / alphaTime;
        }
        else
        {
            alpha -= Time.deltaTime / alphaTime;
        }
        // The clamp bounds the fade: with maxAlpha below 1 the opaque swap never happens, and with
        // minAlpha above 0 Update keeps running at the floor.
        alpha = Mathf.Clamp(alpha, minAlpha, maxAlpha);
        c.a = alpha;
        transparent.color = c;
        if (alpha >= 1)
        {
            Deactivate();
        }
        else if (alpha <= 0)
        {
            enabled = false;
        }
	}

    void OnDestroy()
    {
        transparent.color = initColor;
    }

    #region INotify implementation

    public void OnStart()
    {
        Activate();
        hasEnded = false;
    }

    public void OnReturn()
    {
        Activate();
        hasEnded = true;
    }

    public void OnEnd()
    {
        Deactivate();
    }

    public void OnCancel()
    {
    }

    public void OnExit()
    {
        Activate();
        hasEnded = true;
    }
    #endregion

    private void Activate()
    {
        enabled = true;
        foreach (Renderer r in rends)
        {
            r.material = transparent;
        }
    }

    private void Deactivate()
    {
        Color c = transparent.color;
        c.a = 1;
        transparent.color = c;
        enabled = false;
        foreach (Renderer r in rends)
        {
            r.material = opaque;
        }
    }
}
