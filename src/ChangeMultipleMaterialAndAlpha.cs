/*
 * Fades several material slots at once, pairing the arrays by index. Awake writes currentMaterial
 * into the leading slots of each renderer. Update then moves each currentMaterial[m] color toward
 * nextMaterial[m], and after changeTime seconds it writes nextMaterial into those slots and
 * disables itself. currentQueue needs as many entries as currentMaterial, nextQueue as
 * nextMaterial, and each renderer needs at least that many slots.
 */
using UnityEngine;

public class ChangeMultipleMaterialAndAlpha : MonoBehaviour, IActivable {
    public Renderer[] rends;
    public Material[] currentMaterial;
    public Material[] nextMaterial;
    public int[] currentQueue;
    public int[] nextQueue;
    public float changeTime = 1f;

    private Color[] initCurrentColor;
    private float currentTime;
    private float currentDeltaTime;

    void Awake()
    {
        initCurrentColor = new Color[currentMaterial.Length];
        for (int i = 0; i < currentMaterial.Length; ++i)
        {
            currentMaterial[i].renderQueue = currentQueue[i];
            initCurrentColor[i] = currentMaterial[i].color;
        }
        for (int i = 0; i < nextMaterial.Length; ++i)
        {
            nextMaterial[i].renderQueue = nextQueue[i];
        }
        foreach (Renderer r in rends)
        {
            // sharedMaterials hands back a copy of the array, so slots are written into the copy
            // and the whole array assigned back; no per-renderer material instances are created.
            Material[] mats = r.sharedMaterials;
            for (int m = 0; m < currentMaterial.Length; ++m)
            {
                mats[m] = currentMaterial[m];
            }
            r.sharedMaterials = mats;
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < currentMaterial.Length; ++i)
        {
            currentMaterial[i].color = initCurrentColor[i];
        }
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime;
        if (currentTime >= changeTime)
        {
            foreach (Renderer r in rends)
            {
                Material[] mats = r.sharedMaterials;
                for (int m = 0; m < nextMaterial.Length; ++m)
                {
                    mats[m] = nextMaterial[m];
                }
                r.sharedMaterials = mats;
            }
            enabled = false;
        }
        else
        {
            // The loop runs to nextMaterial's length but also reads currentMaterial[m], so
            // currentMaterial must be at least as long.
            for (int m = 0; m < nextMaterial.Length; ++m)
            {
                currentMaterial[m].color = MoveColorTowards(currentMaterial[m].color, nextMaterial[m].color, changeTime);
            }
        }
    }

    /// <summary>
    /// Each channel, alpha included, moves by at most Time.deltaTime / time per call, so a full
    /// 0-to-1 change takes time seconds; with time 2 and a 0.02 s frame the step is 0.01.
    /// </summary>
    public static Color MoveColorTowards(Color from, Color to, float time)
    {
        Color c = from;
        float ct = Time.deltaTime / time;
        c.r = Mathf.MoveTowards(from.r, to.r, ct);
        c.g = Mathf.MoveTowards(from.g, to.g, ct);
        c.b = Mathf.MoveTowards(from.b, to.b, ct);
        c.a = Mathf.MoveTowards(from.a, to.a, ct);
        return c;
    }

    #region IActivable implementation
    public void OnActivatorEnter()
    {
        enabled = true;
        foreach (Renderer r in rends)
        {
            Material[] mats = r.sharedMaterials;
            for (int m = 0; m < currentMaterial.Length; ++m)
            {
                mats[m] = currentMaterial[m];
            }
            r.sharedMaterials = mats;
        }
    }

    public void OnActivatorRestart()
    {
    }
    #endregion
}
