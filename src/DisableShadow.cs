/*
 * Keeps the player shadow hidden while a layer-9 collider is inside this trigger, and shows it
 * again on exit unless the player component is disabled.
 */
using UnityEngine;

public class DisableShadow : MonoBehaviour
{
    PlayerDot player;
    bool isClimbing;

    void Start()
    {
        player = PlayerDot.instance;
        enabled = false;
    }

    void Update()
    {
        if (!enabled) return;

        // On the frame the player component turns back on after being disabled, the shadow is
        // hidden again.
        if (isClimbing && player.enabled)
        {
            PlayerDot.instance.shadow.gameObject.SetActive(false);
        }

        isClimbing = !player.enabled;
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            enabled = true;
            PlayerDot.instance.shadow.gameObject.SetActive(false);
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            enabled = false;
            if (!isClimbing)
            {
                PlayerDot.instance.shadow.gameObject.SetActive(true);
            }
        }
    }
}
