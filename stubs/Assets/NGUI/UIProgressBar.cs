// Stand-in of NGUI (add-on): UIProgressBar, holding its value clamped to 0..1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour {
    [SerializeField] float mValue = 1f;

    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}
