/*
 * Fades a private copy of the activated material between the deactivated color and its own color.
 * OnStart fades toward the activated color, after startDelay unless a fade is already running;
 * OnReturn fades back, and when that return completes the renderers switch to the deactivated
 * material. The enabled flag doubles as the running flag, since Update only advances the fade
 * while it is on.
 */
using UnityEngine;

public class MaterialController : MonoBehaviour, INotify {
    public Renderer[] rends;
    public Material originalActivatedMaterial;
    public Material originalDeactivatedMaterial;

    public float startDelay;

    public int activatedQueue;
    public int deactivatedQueue;
    public float changeTime = 1f;

    private bool returning;
    private float currentTime;
    private Color activatedColor;
    private Color deactivatedColor;
    private Material activatedMaterial;

	// Use this for initialization
	void Awake () {
        // Cloning keeps color edits off originalActivatedMaterial; the copy starts at the
        // deactivated color so the first activation fades in from it.
        activatedMaterial = new Material(originalActivatedMaterial);
        activatedMaterial.renderQueue = activatedQueue;
        originalDeactivatedMaterial.renderQueue = deactivatedQueue;
        activatedColor = activatedMaterial.color;
        deactivatedColor = originalDeactivatedMaterial.color;
        activatedMaterial.color = deactivatedColor;
        foreach (Renderer r in rends)
        {
            r.material = activatedMaterial;
        }
        enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
        currentTime += Time.deltaTime;
        // The color step comes before the time check, so the frame that reaches changeTime still
        // moves the color.
        activatedMaterial.color = Utiles.MoveColorTowards(activatedMaterial.color, returning ? deactivatedColor : activatedColor, changeTime);
        if (currentTime >= changeTime)
        {
            if (returning)
            {
                Deactivate();
            }
            else
            {
                enabled = false;
            }
        }
	}

    public void OnStart()
    {
        CancelInvoke();
        if (enabled)
        {
            StartChanging();
        }
        else
        {
            Invoke("StartChanging", startDelay);
        }
    }
    
    public void OnReturn()
    {
        // Cancelling a pending StartChanging stops a delayed start from overriding the return;
        // OnStart does the same so only one start is ever scheduled.
        CancelInvoke();
        Activate(true);
    }

    private void StartChanging()
    {
        Activate(false);
    }

    private void Activate(bool ret)
    {
        currentTime = 0;
        returning = ret;
        foreach (Renderer r in rends)
        {
            r.material = activatedMaterial;
        }
        enabled = true;
    }

    private void Deactivate()
    {
        // Resetting the copy's color lets the next activation fade in again from the deactivated
        // color.
        activatedMaterial.color = originalDeactivatedMaterial.color;
        enabled = false;
        foreach (Renderer r in rends)
        {
            r.material = originalDeactivatedMaterial;
        }
    }

    #region INotify implementation
    public void OnEnd()
    {
    }

    public void OnExit()
    {
    }

    public void OnCancel()
    {
    }
    #endregion
}
