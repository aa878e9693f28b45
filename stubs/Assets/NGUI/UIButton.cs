// Stand-in of NGUI (add-on): UIButton, holding whether it can be pressed.
using UnityEngine;

public class UIButton : MonoBehaviour {
    public bool isEnabled = true;
}
