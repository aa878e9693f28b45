/*
 * Copies the forward field into the animator's forward parameter every frame.
 */
using UnityEngine;

public class KeyboardState : MonoBehaviour
{
    public Animator anim;
    public float forward;

    void Update()
    {
        anim.SetFloat(PlayerDot.HashPara.forward, forward);
    }
}
