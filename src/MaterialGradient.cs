/*
 * Fades a material's color, and optionally its texture offset, from start to end over time seconds
 * after a layer 9 collider enters the trigger. It joins Respawn's pre-respawn list so ReInit can
 * rewind a fade still running; a finished fade is left as it is.
 */
using UnityEngine;

public class MaterialGradient : MonoBehaviour, IRespawn, IActivable
{
    public bool initial;
    public Material mat;
    public Color start;
    public Color end;
    public bool offset;
    public Vector2 offsetStart;
    public Vector2 offsetEnd;
    public float time;

    private float _time;
    private void Awake()
    {
        enabled = false;
        Respawn.AddToPreRespawnList(this);
    }
    private void Update()
    {
        _time += Time.deltaTime;
        if (_time >= time)
        {
            this.enabled = false;
            // Clamping makes the last frame land exactly on lerp 1, e.g. time 2 and _time 2.03
            // give end.
            _time = time;
        }
        float lerp = _time / time;
        mat.color = Color.Lerp(start, end, lerp);
        if (offset)
            mat.mainTextureOffset = Vector2.Lerp(offsetStart, offsetEnd, lerp);
    }
    public void ReInit()
    {
        if (!enabled)
            return;
        _time = 0;
        mat.color = start;
        if (offset)
            mat.mainTextureOffset = offsetStart;
        enabled = false;
    }
    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.layer == 9)
            enabled = true;
    }
    public void OnActivatorEnter()
    {
        enabled = false;
    }
    private void OnDestroy()
    {
        if (!initial)
            return;
        mat.color = start;
        if (offset)
            mat.mainTextureOffset = offsetStart;
    }

    public void OnActivatorRestart()
    {

    }
}
