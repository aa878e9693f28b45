/*
 * Runs the player's find action. OnEnable starts the find animation and locks the rigidbody to
 * vertical motion, and OnTriggerEnter picks up a FindArea tagged "Find". Move then parents the
 * area's treasure to the player once the animation passes a set point, and FindAnimationCompleted
 * sinks the area and reports its id to EndLevel. OnDisable clears the animator flags, deactivates
 * any held area and restores the saved constraints.
 */
using UnityEngine;

public class Find : MonoBehaviour, IPlayerState
{
    public Transform itemPos;
    /// <summary>
    /// Fraction of the current animation, from 0 to 1, after which the treasure is taken; at 0.5 it
    /// is taken halfway through the clip.
    /// </summary>
    public float normalizedTime = 0.5f;

    private Animator anim;
    private Rigidbody rig;
    private FindArea findArea;
    private RigidbodyConstraints constrains;

    void Awake()
    {
        anim = GetComponent<Animator>();
        rig = GetComponent<Rigidbody>();     
        // Replaces any inspector value with the model's item position slot.
        itemPos = ModelSelectorSystem.GetCachedTransform(LookTransform.LookTarget.ItemPos);  
    }  

    void OnEnable()
    {
        anim.speed = 1;
        anim.SetBool(PlayerDot.HashPara.customState, true);
        anim.SetBool(PlayerDot.HashPara.find, true);

        rig.isKinematic = false;
        rig.useGravity = true;
        // Saved so OnDisable can restore them; meanwhile the player can only rise or fall and
        // cannot rotate.
        constrains = rig.constraints;
        rig.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
    }

    void OnDisable()
    {
        anim.SetBool(PlayerDot.HashPara.customState, false);
        anim.SetBool(PlayerDot.HashPara.find, false);
        if (findArea)
        {
            if (findArea.treasure)
            {
                findArea.treasure.ChiquitoChiquito();
            }
            findArea.gameObject.SetActive(false);
            findArea = null;
        }

        rig.constraints = constrains;
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.tag.Equals("Find"))
        {
            findArea = c.GetComponent<FindArea>();
            if (findArea.treasure)
            {
                findArea.treasure.ChiquitoChiquito();
            }
            if (findArea.anim)
            {
                findArea.anim.enabled = true;
            }           
        }       
    }

    public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos)
    {
        if (findArea && findArea.treasure)
        {
            AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            bool animationPlaying = stateInfo.tagHash == PlayerDot.HashPara.noJump;
            float progress = stateInfo.normalizedTime;
            // The parent check makes the handover happen once, not on every Move after the
            // threshold.
            if (animationPlaying && progress > normalizedTime && findArea.treasure.transform.parent != transform)
            {
                findArea.treasure.transform.parent = transform;
                findArea.treasure.Move(itemPos);
            }
        }
    }


    void FindAnimationCompleted(int m)
    {
        if (findArea != null)
        {
            // Moves the area 1000 units down in world space instead of deactivating it.
            findArea.transform.Translate(Vector3.down * 1000f, Space.World);
        }
        if (findArea != null && EndLevel.instance != null)
        {
            EndLevel.instance.ItemFound(findArea.id);
        }
    } 
}
