// Stand-in of the effects pack (add-on): EffectSettings, holding an effect's target and how long it stays on.
using UnityEngine;

public class EffectSettings : MonoBehaviour {
    public GameObject Target;
    public float DeactivateTimeDelay = 4f;
}
