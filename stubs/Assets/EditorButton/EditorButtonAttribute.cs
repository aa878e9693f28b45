// Stand-in of the EditorButton attribute (add-on): marks a method the inspector shows as a button.
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class EditorButtonAttribute : PropertyAttribute {
    public readonly string label;

    public EditorButtonAttribute() { }
    public EditorButtonAttribute(string label) { this.label = label; }
}
