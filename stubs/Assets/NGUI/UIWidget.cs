// Stand-in of NGUI (add-on): UIWidget, the base of the widgets, holding its colour, alpha and height.
using UnityEngine;

public class UIWidget : MonoBehaviour {
    public Color color = Color.white;
    public int height = 100;

    public float alpha { get { return color.a; } set { color.a = value; } }

    // Nothing is drawn here, so there is no geometry to rebuild.
    public void MarkAsChanged() { }
}
