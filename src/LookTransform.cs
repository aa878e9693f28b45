/*
 * Holds the character model's key transforms in an array indexed by LookTarget, filled from the
 * editor through GetTransforms.
 */
using UnityEngine;

public class LookTransform : MonoBehaviour
{
    public enum LookTarget
    {
        Model,
        RightFoot,
        RightHand,
        LeftFoot,
        LeftHand,
        ItemPos
    }
    public Transform[] transforms;

    [EditorButton("Get Transforms")]
    void GetTransforms()
    {
        // Six slots, one per enum value; Model is the second child and the rest are found by name.
        transforms = new Transform[6];
        transforms[(int)LookTarget.Model] = transform.GetChild(1);
        transforms[(int)LookTarget.RightFoot] = Utiles.GetTransform("Right Foot", transform);
        transforms[(int)LookTarget.RightHand] = Utiles.GetTransform("Right Hand", transform);
        transforms[(int)LookTarget.LeftFoot] = Utiles.GetTransform("Left Foot", transform);
        transforms[(int)LookTarget.LeftHand] = Utiles.GetTransform("Left Hand", transform);
        transforms[(int)LookTarget.ItemPos] = Utiles.GetTransform("Item Position", transform);
    }
}
