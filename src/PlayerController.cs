using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads touches and keys each Update and drives the player state in charge each FixedUpdate:
/// PlayerDot, or the state component that took over from it.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set by AutoForward triggers: the player keeps walking the way it faces without input.
    /// </summary>
    public static bool autoForward;

    [HideInInspector]
    public bool grab;

    // Left and right parts of the screen, in screen widths, where a held touch moves that way. A
    // touch between them grabs.
    public float sidePart = 0.35f;
    // A touch that moves further than this, in screen heights, is a drag: sideways it moves, up
    // it jumps, down it rolls.
    public float dragDistance = 0.05f;

    PlayerDot player;
    TouchState touchState;
    Slide slide;
    PushPull pushPull;
    Find find;
    MonoBehaviour[] states;
    IPlayerState currentState;
    Transform cam;

    Vector3 move;
    Vector3 lookPos;
    bool crouch;
    bool jump;

    Dictionary<int, Vector2> touchStart = new Dictionary<int, Vector2>();
    List<int> swiped = new List<int>();
    List<Collider> pushPullAreas = new List<Collider>();

    /// <summary>
    /// The first other state component that is enabled, or PlayerDot when none is.
    /// </summary>
    public IPlayerState characterState
    {
        get
        {
            foreach (MonoBehaviour state in states)
            {
                if (state.enabled)
                {
                    return (IPlayerState)state;
                }
            }
            return player;
        }
    }

    void Awake()
    {
        player = GetComponent<PlayerDot>();
        touchState = GetComponent<TouchState>();
        slide = GetComponent<Slide>();
        pushPull = GetComponent<PushPull>();
        find = GetComponent<Find>();

        List<MonoBehaviour> others = new List<MonoBehaviour>();
        foreach (IPlayerState state in GetComponents<IPlayerState>())
        {
            if (!(state is PlayerDot))
            {
                others.Add((MonoBehaviour)state);
            }
        }
        states = others.ToArray();
        currentState = player;

        cam = Camera.main.transform.parent;
    }

    /// <summary>
    /// Public because AutoPlayerController pumps it by hand while this component is disabled.
    /// </summary>
    public void Update()
    {
        float h = 0, v = 0;
        bool jumpInput = false;
        crouch = false;
        grab = false;

        if (GameButtonsUIController.showing)
        {
            h += GameButtonsUIController.horizontal;
            jumpInput |= GameButtonsUIController.jump;
            crouch |= GameButtonsUIController.crouch;
            grab |= GameButtonsUIController.grab;
        }
        else
        {
            ReadTouches(ref h, ref jumpInput);
        }

        h += Input.GetAxis("Horizontal");
        v += Input.GetAxis("Vertical");
        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) h -= 1;
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) h += 1;
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) v += 1;
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) v -= 1;
        jumpInput |= Input.GetKeyDown(KeyCode.Space);
        crouch |= Input.GetKey(KeyCode.C);
        grab |= Input.GetKey(KeyCode.E);

        h = Mathf.Clamp(h, -1, 1);
        v = Mathf.Clamp(v, -1, 1);

        // Sideways input follows the platform's line, as AutoPlayerController walks it; in the air
        // it follows the camera rig's right. Forward is the rig's forward on the ground plane.
        Platform platform = player.platform;
        if (autoForward && h == 0)
        {
            Vector3 facing = platform ? platform.GetRightVector(transform.position, 1) : Flatten(cam.right);
            h = Vector3.Dot(transform.forward, facing) < 0 ? -1 : 1;
        }
        Vector3 right = platform ? platform.GetRightVector(transform.position, h) : Flatten(cam.right);
        move = h * right + v * Flatten(cam.forward);
        if (move.magnitude > 1)
        {
            move.Normalize();
        }
        lookPos = transform.position + move * 100;

        // A jump press is kept until a FixedUpdate hands it to the state.
        if (!jump)
        {
            jump = jumpInput;
        }

        UpdatePushPull();
        UpdateState();
    }

    void FixedUpdate()
    {
        UpdateState();
        characterState.Move(move, crouch, jump, lookPos);
        jump = false;
    }

    void ReadTouches(ref float h, ref bool jumpInput)
    {
        float distance = dragDistance * Screen.height;
        foreach (Touch t in Input.touches)
        {
            int id = t.fingerId;
            if (t.phase == TouchPhase.Began || !touchStart.ContainsKey(id))
            {
                touchStart[id] = t.position;
                swiped.Remove(id);
            }
            if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                touchStart.Remove(id);
                swiped.Remove(id);
                continue;
            }

            Vector2 drag = t.position - touchStart[id];
            if (drag.magnitude > distance)
            {
                if (Mathf.Abs(drag.x) >= Mathf.Abs(drag.y))
                {
                    h += Mathf.Clamp(drag.x / (distance * 2), -1, 1);
                }
                else if (drag.y > 0)
                {
                    // One jump per swipe; the finger must lift before it jumps again.
                    if (!swiped.Contains(id))
                    {
                        swiped.Add(id);
                        jumpInput = true;
                    }
                }
                else
                {
                    crouch = true;
                }
            }
            else if (t.position.x < Screen.width * sidePart)
            {
                h -= 1;
            }
            else if (t.position.x > Screen.width * (1 - sidePart))
            {
                h += 1;
            }
            else
            {
                grab = true;
            }
        }
    }

    static Vector3 Flatten(Vector3 v)
    {
        v.y = 0;
        return v.normalized;
    }

    /// <summary>
    /// Inside a push-pull area the player holds the object while grab is held.
    /// </summary>
    void UpdatePushPull()
    {
        if (!pushPull)
        {
            return;
        }
        bool hold = grab && pushPullAreas.Count > 0;
        if (hold != pushPull.enabled)
        {
            pushPull.enabled = hold;
            player.pushPull = hold;
        }
    }

    /// <summary>
    /// PlayerDot runs only while it is the state in charge; a state taking over drops its
    /// velocity and buffered presses.
    /// </summary>
    void UpdateState()
    {
        IPlayerState state = characterState;
        if (state == currentState)
        {
            return;
        }
        currentState = state;
        bool custom = state != (IPlayerState)player;
        player.enabled = !custom;
        player.CustomInside = custom;
    }

    public void OnTouchEnter()
    {
        touchState.enabled = true;
        UpdateState();
    }

    public void OnTouchExit()
    {
        touchState.enabled = false;
        UpdateState();
    }

    public void ResetInput()
    {
        move = Vector3.zero;
        jump = crouch = grab = false;
        touchStart.Clear();
        swiped.Clear();
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Slide") && slide)
        {
            slide.enabled = true;
        }
        else if (c.CompareTag("Find") && find)
        {
            find.enabled = true;
        }
        else if (c.CompareTag("PushPull") && !pushPullAreas.Contains(c))
        {
            pushPullAreas.Add(c);
        }
        UpdateState();
    }

    void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("Slide") && slide)
        {
            slide.enabled = false;
        }
        else if (c.CompareTag("Find") && find)
        {
            find.enabled = false;
        }
        else if (c.CompareTag("PushPull"))
        {
            pushPullAreas.Remove(c);
            UpdatePushPull();
        }
        UpdateState();
    }
}
