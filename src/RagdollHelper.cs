/*
 * Swaps the animated player model for a physics ragdoll and blends back, through the states
 * animated, ragdolled and blendToAnim. StartRagdoll copies the player's bone pose onto the paired
 * ragdoll bones, shows the ragdoll renderer, frees its rigidbodies and stops the player's
 * animator. LateUpdate then keeps the ragdoll on the platform plane, drags the player transform
 * along with the hips, and ends the ragdoll by time, low speed or input. Setting ragdolled to
 * false freezes the bones, takes a snapshot of their pose and plays a get-up clip. LateUpdate then
 * lerps the ragdoll bones from the snapshot to the animated pose and swaps the renderers back.
 * While ragdolled, CopyPosition followers track the ragdoll's look transforms.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollHelper : MonoBehaviour, IRespawn
{
    public static RagdollHelper instance;

    enum RagdollState
    {
        animated, ragdolled, blendToAnim
    }
    RagdollState state;

    /// <summary>
    /// Private variables
    /// </summary>
    private List<BodyPart> bodyParts = new List<BodyPart>();
    
    /// <summary>
    /// Indexes colls by the rigs index, so colls must be filled from rigs first, as Start does.
    /// Kinematic bodies also get trigger colliders and zero velocities so they stay in place.
    /// </summary>
    void SetKinematic(bool newValue)
    {
		for (int i = 0; i < rigs.Length; i++) 
		{
			colls[i].isTrigger = newValue;

			Rigidbody rigidbody = rigs[i];
			rigidbody.isKinematic = newValue;

			if(newValue)
			{
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
		}
    }

    Vector3 ragdolledHipPosition, ragdolledHeadPosition, ragdolledFeetPosition;

    static int back = Animator.StringToHash("Ragdoll Back");
    static int front = Animator.StringToHash("Ragdoll Front");

    Animator anim;

    /// <summary>
    /// Public variables
    /// </summary>
    public Transform[] tranforms;

    public Rigidbody[] rigs;

    public Transform leftFoot, rightFoot, head, hips;

    public GameObject[] ragdolls;

    public ModelSelectorSystem.CharacterModel model;

    public class BodyPart
    {
        public Transform transform;
        public Transform transformPlayer;
        public Vector3 storedPosition;
        public Quaternion storedRotation;
    }

    /// <summary>
    /// False when no instance has run Start.
    /// </summary>
    public static bool Ragdolled
    {
        get
        {
            return instance != null ? instance.ragdolled : false;
        }
    }

    public static GameObject Model
    {
        get
        {
            return instance != null ? instance.ragdollrendT.gameObject : null;
        }
    }

	public bool ragdolled {
		get { 
			// True in both the ragdolled state and the blendToAnim state.
			return !(state == RagdollState.animated);
		}
		set 
		{
			// Entering works only from animated and leaving only from ragdolled; any other set
			// does nothing, so repeated sets change nothing.
			if(value)
			{
				if(state == RagdollState.animated)
				{
                    // The start time feeds the 2 s and 0.5 s limits in LateUpdate.
                    ragdollingStartTime = Time.time;
                    SetKinematic(false);
                    anim.enabled = false;
                    state = RagdollState.ragdolled;
                    player.CustomInside = true;
				}
			}
			else
			{
				if(state == RagdollState.ragdolled)
				{
                    SetKinematic(true);
                    ragdollingEndTime = Time.time;
                    anim.enabled = true;
					state = RagdollState.blendToAnim;

					// Snapshot of the frozen pose; LateUpdate blends from it toward the animated
					// bones.
					foreach (BodyPart ragdollbodyPart in bodyParts)
					{
						ragdollbodyPart.storedRotation = ragdollbodyPart.transform.rotation;
						ragdollbodyPart.storedPosition = ragdollbodyPart.transform.position;
					}

					ragdolledFeetPosition = 0.5f * (leftFoot.position + rightFoot.position);
					ragdolledHeadPosition = head.position;
					ragdolledHipPosition = hips.position;

                    // The get-up clip is chosen by the sign of the hips' up axis in world y.
                    if (hips.up.y > 0)
                    {
                        anim.Play(back);
                    }
                    else
                    {
                        anim.Play(front);
                    }
                }
			}
		}
	}

    #region Private Variables
    Transform ragdollrendT;
    Renderer ragdollrend;

    Transform rootInterpolated;

    public float ragdollToMecanimBlendTime = 0.5f;
    float mecanimToGetUpTransitionTime = 0.05f;
    float ragdollingStartTime = -100;
    float ragdollingEndTime = -100;

    PlayerDot player;

    Collider[] colls;

    GameObject originalRendGO;
    Renderer originalRend;

    LookTransform ragdollLookTransform;
    #endregion

    void Start()
    {
        // A prefab built for another model spawns the ragdoll at the selected index and destroys
        // itself; instance is set only by the matching ragdoll's Start.
        if(ModelSelectorSystem.instance != null && ModelSelectorSystem.finalSelectedModel != (int)model)
        {
            Instantiate(ragdolls[ModelSelectorSystem.finalSelectedModel]);
            Destroy(gameObject);
            return;
        }

        instance = this;

        player = PlayerDot.instance;

        ragdollrend = GetComponentInChildren<Renderer>();
        ragdollrendT = ragdollrend.transform;

        colls = new Collider[rigs.Length];
        for (int i = 0; i < rigs.Length; i++) 
		{
			colls[i] = rigs[i].GetComponent <Collider>();
		}

		SetKinematic(true);

		// Pairs each ragdoll bone with the player's transform of the same name, skipping this
		// root.
		foreach (Transform t in tranforms) 
		{
			if(t.Equals(transform)) continue;

			BodyPart body = new BodyPart();
			body.transform = t;
			body.transformPlayer = Utiles.GetTransform(t.name, player.transform);
			bodyParts.Add(body);
		}

        anim = player.GetComponent<Animator>();

        ragdollLookTransform = GetComponent<LookTransform>();

        // The model renderer takes the ragdoll's material, and the ragdoll renderer stays hidden
        // until StartRagdoll.
        originalRendGO = ModelSelectorSystem.GetCachedTransform(LookTransform.LookTarget.Model).gameObject;
        originalRend = originalRendGO.GetComponent<Renderer>();
        originalRend.material = ragdollrend.material;
        ragdollrend.gameObject.SetActive(false);

        rootInterpolated = ModelSelectorSystem.GetCachedTransform();

        Respawn.AddToRespawnList(this, 0);
    } 

    public void StartRagdoll(Vector3 force)
    {
        if (state != RagdollState.animated || !player.canRagdoll) return;

        ragdollrendT.gameObject.SetActive(true);
        originalRendGO.SetActive(false);

        // Matches the ragdoll's size to the scaled model before the pose is copied.
        transform.localScale = rootInterpolated.localScale;

        int bodyPartsLength = bodyParts.Count;
        Transform bodyPartRagdoll, bodyPartPlayer;
        for (int i = 0; i < bodyPartsLength; i++)
        {
            bodyPartRagdoll = bodyParts[i].transform;
            bodyPartPlayer = bodyParts[i].transformPlayer;
            bodyPartRagdoll.position = bodyPartPlayer.position;
            bodyPartRagdoll.rotation = bodyPartPlayer.rotation;
        }

        // Enters the ragdoll only when the animator is on; otherwise the setter's false path does
        // nothing, because the state is still animated.
        ragdolled = anim.enabled;

        // The push is given to the first rigidbody as its velocity.
        rigs[0].velocity = force;
        
        CopyPosition[] positionFromModel = ModelSelectorSystem.instance.copyPositionFromModel;
        LookTransform.LookTarget[] copyTarget = ModelSelectorSystem.instance.copyTarget;

        // Each follower keeps its LookTarget index but now reads the transform from the ragdoll's
        // LookTransform.
        for (int i = 0, length = positionFromModel.Length; i < length; i++)
        {
            positionFromModel[i].target = ragdollLookTransform.transforms[(int)copyTarget[i]];
        }
    }

    public void StartRagdoll(float force)
    {
        // Keeps the vertical speed and scales the horizontal part; for example, velocity (2, -3,
        // 1) with force -5 gives (-10, -3, -5).
        Vector3 vel = Vector3.Scale(new Vector3(1, 0, 1), player.rig.velocity) * force;
        vel.y = player.rig.velocity.y;

        StartRagdoll(vel);
    }

    [EditorButton]
    void GetT()
    {
        // Includes this object's own transform, which Start skips.
        tranforms = GetComponentsInChildren<Transform>();
    }

    void LateUpdate()
    {
        // The ragdoll is switched off whenever the player object is inactive.
        if(!player.gameObject.activeInHierarchy)
            gameObject.SetActive(false);

        if (state != RagdollState.animated)
        {
            transform.localScale = Vector3.one;

            if (state == RagdollState.ragdolled)
            {
                if(player.platform != null)
                {
                    // Hips are pulled toward the platform's local z 0 plane by a Lerp fraction of
                    // deltaTime × groundStickyEffect each frame. The player transform follows
                    // their x and z but keeps its own y.
                    Vector3 newHipPos = player.platform.transform.InverseTransformPoint(hips.position);
                    newHipPos.z = 0;
                    newHipPos = Vector3.Lerp(hips.position, player.platform.transform.TransformPoint(newHipPos), 
                        Time.deltaTime * player.advancedSettings.groundStickyEffect);
                    hips.position = newHipPos;

                    newHipPos.y = player.transform.position.y;

                    player.transform.position = newHipPos;

                    ragdollrendT.position = hips.position;

                    Vector3 vel = rigs[0].velocity;
                    // A speed of 0.1 or less counts as at rest.
                    bool velocityVeryLow = vel.sqrMagnitude <= .01f;
                    float constraintsTime = Time.time - ragdollingStartTime;

                    // The ragdoll ends after 2 s, when at rest, or after 0.5 s on any touch or
                    // key; this check runs only while the player has a platform.
                    if (constraintsTime > 2 || velocityVeryLow || (constraintsTime > .5f && (Input.touchCount > 0 || Input.anyKey)))
                    {
                        ragdolled = false;
                    }
                }

                // The bodies' own gravity already applies, so only the extra part is added: with
                // multiplier 4 that is 3 × gravity, as a velocity change over this frame's time so
                // that neither mass nor frame rate scales it.
                Vector3 gravitySpeed = Physics.gravity * player.gravityMultiplier - Physics.gravity;

                for (int i = 0; i < rigs.Length; i++)
                {
                    rigs[i].AddForce(gravitySpeed * Time.deltaTime, ForceMode.VelocityChange);
                }
            }
            else
            {
                // For the first 0.05 s after the ragdoll ends, the player moves by the offset
                // between the snapshot hip position and the current hips. It is lifted to the
                // highest surface below that isn't part of this ragdoll, never lower than its
                // current y, and turned about y so its animated feet-to-head heading matches the
                // ragdoll's.
                if (Time.time <= ragdollingEndTime + mecanimToGetUpTransitionTime)
                {
                    Vector3 posDelta = ragdolledHipPosition - hips.position;

                    Vector3 newPosition = player.transform.position + posDelta;

                    RaycastHit[] hits = Physics.RaycastAll(new Ray(newPosition, Vector3.down));
                    
                    newPosition.y = player.transform.position.y;

                    foreach (RaycastHit h in hits)
                    {
                        if (!h.transform.IsChildOf(transform))
                        {
                            newPosition.y = Mathf.Max(newPosition.y, h.point.y);
                        }
                    }

                    player.transform.position = newPosition;

                    Vector3 ragdolledDirection = ragdolledHeadPosition - ragdolledFeetPosition;
                    ragdolledDirection.y = 0;

                    Vector3 meanFeetPosition = 0.5f * (anim.GetBoneTransform(HumanBodyBones.LeftFoot).position + anim.GetBoneTransform(HumanBodyBones.RightFoot).position);

                    Vector3 animatedDirection = anim.GetBoneTransform(HumanBodyBones.Head).position - meanFeetPosition;
                    animatedDirection.y = 0;

                    player.transform.rotation = Quaternion.FromToRotation(animatedDirection.normalized,
                        ragdolledDirection.normalized) * player.transform.rotation;
                }

                // Held at 1 through the transition, then falls linearly. With a 0.05 s transition
                // and a 0.5 s blend, 0.3 s after the end gives 1 − 0.25/0.5 = 0.5, and the value
                // reaches 0 at 0.55 s.
                float blendAmount = 1.0f - (Time.time - ragdollingEndTime - mecanimToGetUpTransitionTime) / ragdollToMecanimBlendTime;
                blendAmount = Mathf.Clamp01(blendAmount);

                foreach (BodyPart bodyPart in bodyParts)
                {
                    bodyPart.transform.position = Vector3.Lerp(bodyPart.transformPlayer.position, bodyPart.storedPosition, blendAmount);
                    bodyPart.transform.rotation = Quaternion.Slerp(bodyPart.transformPlayer.rotation, bodyPart.storedRotation, blendAmount);
                }

                // When the blend is finished, the model is shown again and the followers are
                // pointed back at its LookTransform.
                if (blendAmount <= 0)
                {
                    state = RagdollState.animated;

                    ragdollrendT.gameObject.SetActive(false);
                    originalRendGO.SetActive(true);
                    
                    LookTransform look = ModelSelectorSystem.GetLookTransform();
                    CopyPosition[] positionFromModel = ModelSelectorSystem.instance.copyPositionFromModel;
                    LookTransform.LookTarget[] copyTargetOriginal = ModelSelectorSystem.instance.copyTarget;
                    for (int i = 0, length = positionFromModel.Length; i < length; i++)
                    {
                        positionFromModel[i].target = look.transforms[(int)copyTargetOriginal[i]];
                    }
                }
            }
        }
    }

    public void ReInit()
    {
        // From ragdolled, the setter first freezes the bones; from blendToAnim it does nothing.
        // Either way the state is then forced to animated, the model is shown, and the followers
        // are restored.
        if (ragdolled)
        {
            ragdolled = false;
            anim.Play("Dead");
            state = RagdollState.animated;

            ragdollrendT.gameObject.SetActive(false);
            originalRendGO.SetActive(true);

            LookTransform look = ModelSelectorSystem.GetLookTransform();
            CopyPosition[] positionFromModel = ModelSelectorSystem.instance.copyPositionFromModel;
            LookTransform.LookTarget[] copyTargetOriginal = ModelSelectorSystem.instance.copyTarget;
            for (int i = 0, length = positionFromModel.Length; i < length; i++)
            {
                positionFromModel[i].target = look.transforms[(int)copyTargetOriginal[i]];
            }
        }
    }

	public void DisableRagdoll()
	{
		gameObject.SetActive(false);
	}
}
