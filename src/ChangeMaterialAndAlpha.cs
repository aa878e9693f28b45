/*
 * When activated, puts currentMaterial on every renderer, moves that material's color toward
 * nextMaterial's color each frame with Utiles.MoveColorTowards, and once changeTime seconds have
 * passed swaps all renderers to nextMaterial and stops updating.
 */
using UnityEngine;

public class ChangeMaterialAndAlpha : MonoBehaviour, IActivable {
    public Renderer[] rends;
    public Material currentMaterial;
    public Material nextMaterial;
    public int currentQueue;
    public int nextQueue;
    public float changeTime = 1f;

    private Color initCurrentColor;
    private float currentTime;
    private float currentDeltaTime;

    /// <summary>
    /// The render queues are set on the material objects themselves, and currentMaterial's color is
    /// saved first because Update edits that material directly.
    /// </summary>
    void Awake()
    {
        currentMaterial.renderQueue = currentQueue;
        nextMaterial.renderQueue = nextQueue;
        initCurrentColor = currentMaterial.color;
    }

    void OnDestroy()
    {
        // Every renderer using currentMaterial sees the color changes, so the saved color is put
        // back here when this object goes away.
        currentMaterial.color = initCurrentColor;
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime;
        if (currentTime >= changeTime)
        {
            enabled = false;
            foreach (Renderer r in rends)
            {
                r.material = nextMaterial;
            }
        }
        else
        {
            currentMaterial.color = Utiles.MoveColorTowards(currentMaterial.color, nextMaterial.color, changeTime);
        }
    }

    #region IActivable implementation
    public void OnActivatorEnter()
    {
        // Turning enabled on is what restarts the fade in Update; the swap makes every renderer
        // show the fading material.
        enabled = true;
        foreach (Renderer r in rends)
        {
            r.material = currentMaterial;
        }
    }

    public void OnActivatorRestart()
    {
    }
    #endregion
}
