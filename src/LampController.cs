/*
 * When an activator enters, shows the lamp and, while this component is enabled, moves it into the
 * model's right hand with this object's local position, rotation and scale, then disables itself.
 */
using UnityEngine;

public class LampController : MonoBehaviour, IActivable
{
    public Transform lamp;

    public void Start()
    {
    }

    public void OnActivatorEnter()
    {
        lamp.gameObject.SetActive(true);
        if (!enabled)
            return;
        enabled = false;
        lamp.parent = ModelSelectorSystem.GetCachedTransform(LookTransform.LookTarget.RightHand);
        lamp.localPosition = transform.localPosition;
        lamp.localRotation = transform.localRotation;
        lamp.localScale = transform.localScale;     
    }

    public void OnActivatorRestart()
    {
        
    }
}
