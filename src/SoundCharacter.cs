using UnityEngine;

/// <summary>
/// The player's sounds: plays a random clip of the ground's sound set on the events it reads from the player
/// and its animator, and plays the wobble.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundCharacter : MonoBehaviour
{
    public AudioClip wobbleSound;
    public float stepDelay = 0.3f;

    AudioSource source;
    Animator anim;
    PlayerDot player;
    AudioMaterial soundSet;

    bool grounded;
    bool rolling;
    bool climbing;
    bool grabbing;
    float lastStepTime;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
        player = GetComponent<PlayerDot>();
    }

    void Update()
    {
        // The animator counts slow vertical speed as ground, so the top of a jump reads OnGround
        // while Jump still rises. A landing comes down (Jump below 0); standing at the start does not.
        float jump = anim.GetFloat(PlayerDot.HashPara.jump);
        bool ground = anim.GetBool(PlayerDot.HashPara.onGround) && jump <= 0;
        bool roll = player.IsRolling;
        bool climb = anim.GetBool(PlayerDot.HashPara.climb);
        bool grab = anim.GetBool(PlayerDot.HashPara.pushpull);
        float forward = anim.GetFloat(PlayerDot.HashPara.forward);

        if (soundSet)
        {
            if (ground && !grounded && jump < 0)
                Play(soundSet.LandSounds);
            else if (!ground && grounded && jump > 0)
                Play(soundSet.TakeoffSounds);
            else if (ground && forward > 0.1f && Time.time - lastStepTime > stepDelay)
            {
                lastStepTime = Time.time;
                Play(forward > 0.5f ? soundSet.RunSounds : soundSet.WalkSounds);
            }

            if (roll && !rolling)
                Play(soundSet.RollSounds);
            if (climb && !climbing)
                Play(soundSet.ClimbSounds);
            if (grab && !grabbing)
                Play(soundSet.GrabSounds);
        }
        grounded = ground;
        rolling = roll;
        climbing = climb;
        grabbing = grab;
    }

    /// <summary>
    /// Slide turns this off as the slide begins; the slide's clip plays then.
    /// </summary>
    void OnDisable()
    {
        if (soundSet && anim.GetBool(PlayerDot.HashPara.slide))
            Play(soundSet.SlideSounds);
    }

    void Play(AudioClip[] clips)
    {
        if (clips.Length > 0)
            source.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void ChangeSoundSet(AudioMaterial set)
    {
        soundSet = set;
    }

    public void PlayWobble()
    {
        source.PlayOneShot(wobbleSound);
    }
}
