/*
 * Pulses the alpha of the glows materials between 0 and 1, taking glowTime seconds each way, and
 * draws them in render queue 4999.
 */
using UnityEngine;

public class SpriteGlow : MonoBehaviour {
    public Material[] glows;
    public float glowTime;

    private bool glowing;
    private float currentTime;

    void Awake()
    {
        foreach (Material m in glows)
        {
            m.renderQueue = 4999;
        }
    }

	void Update () {
        if (glowing)
        {
            currentTime += Time.deltaTime / glowTime;
        }
        else
        {
            currentTime -= Time.deltaTime / glowTime;
        }
        // Since glowing starts false, the first frame drops below 0, clamps there and turns the
        // rise on.
        if (currentTime > 1)
        {
            currentTime = 1;
            glowing = false;
        }
        else if (currentTime < 0)
        {
            currentTime = 0;
            glowing = true;
        }

        foreach (Material m in glows)
        {
            Color c = m.color;
            c.a = currentTime;
            m.color = c;
        }
	}
}
