// Stand-in of NGUI (add-on): UIButton, holding whether it can be pressed and running its onClick delegates when clicked.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
    public bool isEnabled = true;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // Sent by NGUI on a tap on the button.
    void OnClick() {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}
