/*
 * Falling player state. While enabled, Move adds extra gravity and turns the body, or the cached
 * character model, toward a set rotation. It lets input slide the body along the camera rig's
 * right axis unless a sweep is blocked, and pins z to posZ. OnEnable swaps in the fall physic
 * material and detaches the player from its platform. OnDisable restores the material and model
 * rotation and may schedule a delayed wobble on the player, which ReInit cancels on respawn.
 */
using UnityEngine;

public class Fall : MonoBehaviour, IPlayerState, IRespawn
{
    public bool useCharacterModel;
    public Transform rotationTransform;

    public float posZ;

    public PhysicMaterial material;

    public bool dizzyAfterFall;

    Rigidbody rig;
    Animator anim;
    Collider col;

    Quaternion lookRotation;

    float input;

    PhysicMaterial prevMat;

    Transform cam;
    Transform characterModel;

    public float airControl = 10;
    public float rotationSpeed = 175;
    public float gravityMultiplier = 4;
    public float dizzyDelay = 5.5f;

    bool ignoreDizzy;

    void Awake()
    {
		rig = GetComponent<Rigidbody> ();
		anim = GetComponent<Animator> ();
		col = GetComponent<Collider> ();

        cam = Camera.main.transform.parent;

        if (useCharacterModel)
        {
            characterModel = ModelSelectorSystem.GetCachedTransform();
        }

        Respawn.AddToRespawnList(this, 0);
    }

    void OnEnable()
    {
		anim.SetBool(PlayerDot.HashPara.onGround, false);
		anim.SetBool(PlayerDot.HashPara.fall, true);

        prevMat = col.material;
        col.material = material;

        // Without a rotation target, the body turns to face back along the camera's view.
        lookRotation = Quaternion.LookRotation(-cam.forward, cam.up);

        PlayerDot.instance.RemovePlatform();
    }

    void OnDisable()
    {
		anim.SetBool(PlayerDot.HashPara.fall, false);

        col.material = prevMat;

        if (characterModel && rotationTransform)
        {
            characterModel.localRotation = Quaternion.identity;
        }
        
        if(dizzyAfterFall && !ignoreDizzy)
        {
            PlayerDot.instance.Invoke("StartWobble", dizzyDelay);
        }
        // Cleared so that only the fall interrupted by ReInit skips its wobble.
        ignoreDizzy = false;
    }

    public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos)
    {
		if (!enabled) return;

        // Built-in gravity already acts, so only (multiplier − 1) × gravity is added; with the
        // default 4 that is 3 × gravity, applied as a mass-scaled force.
        Vector3 gravitySpeed = Physics.gravity * gravityMultiplier - Physics.gravity;
        rig.AddForce(gravitySpeed);
        
        if (characterModel && rotationTransform)
        {
            characterModel.rotation = Quaternion.RotateTowards(characterModel.rotation, rotationTransform.rotation, rotationSpeed * Time.deltaTime);
        }
        else
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, rotationSpeed * Time.deltaTime);
        }
        
        Vector3 pos = transform.position;
        // Step size per frame: for example, input 1 with airControl 10 at 0.02 s gives 0.2 units.
        float delta = move.x * airControl * Time.deltaTime;
        RaycastHit hit;
        // The sideways step is skipped when the sweep hits something. The sweep runs the way the
        // step goes, so a negative delta sweeps to the left.
        if (!rig.SweepTest(cam.right * Mathf.Sign(delta), out hit, Mathf.Abs(delta), QueryTriggerInteraction.Ignore))
        {
            pos += cam.right * delta;
        }

        // Depth is reset each step whatever the physics did to it.
        pos.z = posZ;
        transform.position = pos;
    }

    public void ReInit()
    {
        // Cancels the wobble OnDisable scheduled on the player; a fall under way skips its wobble.
        PlayerDot.instance.CancelInvoke("StartWobble");
        ignoreDizzy = enabled;
    }
}
