/*
 * Swaps footstep, landing and slide particles to the player's current platform sound set as
 * base-layer animator states change. Entering the grounded state starts a coroutine on the player
 * that toggles move emission by forward speed and swaps systems when the platform changes; any
 * other state stops it, and the slide state adds periodic emission in OnStateUpdate. Each sound
 * set gets one instance per kind, cached and reparented rather than destroyed. Init must run
 * before any callback, since player and anim are used directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticlesBehaviour : StateMachineBehaviour
{
    PlayerDot player;
    Animator anim;

    //particulas
    ParticleSystem move;
    ParticleSystem land;
    ParticleSystem slide;

    Platform lastPlatform;

    int ground = Animator.StringToHash("Grounded");
    int sliding = Animator.StringToHash("Slide");

    /// <summary>
    /// Keyed by sound set, so each prefab is instantiated once per kind per behaviour.
    /// </summary>
    Dictionary<AudioMaterial, ParticleSystem> moveList = new Dictionary<AudioMaterial, ParticleSystem>();
    Dictionary<AudioMaterial, ParticleSystem> landList = new Dictionary<AudioMaterial, ParticleSystem>();
    Dictionary<AudioMaterial, ParticleSystem> slideList = new Dictionary<AudioMaterial, ParticleSystem>();

    bool isSliding = false;
    float lastSlideTime = 0;
    /// <summary>
    /// EmissionModule is a struct view, so setting enabled on it changes the system it was read
    /// from.
    /// </summary>
    ParticleSystem.EmissionModule em;
    public int landBurst = 15;
    public int slideBurst = 5;
    public float slideDelay = 0;

    Coroutine lastRoutine;

    public void Init(PlayerDot p, Animator a)
    {
        player = p;
        anim = a;
        MoveParticles();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (layerIndex == 0)
        {
            lastPlatform = player.platform;
            isSliding = false;

            if (stateInfo.shortNameHash == ground)
                lastRoutine = player.StartCoroutine(MoveParticles());
            else
            {
                // Leaving the ground ends the coroutine started on the player and parks the move
                // system.
                player.StopCoroutine(lastRoutine);
                StopMove();

                if (stateInfo.shortNameHash == sliding)
                    UpdateSlideParticle(); 
            }
        }
    }
    IEnumerator MoveParticles()
    {
        UpdateMoveParticle();
        yield return null;

        // Emission is on only while forward exceeds 0.5; after each frame a platform change swaps
        // the system and waits one more frame.
        while(true)
        {
            if(move)
            {
                em = move.emission;
                if (anim.GetFloat(PlayerDot.HashPara.forward) > 0.5f)
                    em.enabled = true;
                else
                    em.enabled = false;
            }
            yield return new WaitForEndOfFrame();

           if(player.platform != lastPlatform)
           {
               lastPlatform = player.platform;
               UpdateMoveParticle();
               yield return null;
           }
        }
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Emits one particle every slideDelay seconds at the player's feet, e.g. 0.1 gives about
        // ten per second.
        if (isSliding && Time.time - lastSlideTime > slideDelay)
        {
            lastSlideTime = Time.time;
            slide.transform.forward = lastPlatform.transform.right;
            slide.transform.position = player.transform.position + Vector3.up * 0.025f;
            slide.Emit(1);
        }
    }

    void UpdateMoveParticle()
    {
        // The old system is parked first, so a platform without a move particle leaves none
        // playing.
        StopMove();
        if (!lastPlatform || !lastPlatform.soundSet.MoveParticle)
            return;

        if (!moveList.TryGetValue(lastPlatform.soundSet, out move))
        {
            move = Instantiate(lastPlatform.soundSet.MoveParticle).GetComponent<ParticleSystem>();
            ParticleSystem.MainModule main = move.main;
            main.startColor = lastPlatform.soundSet.MoveColor;
            moveList.Add(lastPlatform.soundSet, move);
        }

        // Attached at the player's origin with the prefab's rotation as local rotation; emission
        // starts off until forward speed is high enough.
        move.transform.parent = player.transform;
        move.transform.localPosition = Vector3.zero;
        move.transform.localRotation = lastPlatform.soundSet.MoveParticle.transform.rotation;
        move.Play();
        em = move.emission;
        em.enabled = false;
    }
    /// <summary>
    /// Turns off the previous landing system, then bursts landBurst particles at the player's rig
    /// from the cached system for the given platform, left under RuntimeObjectHolder.
    /// </summary>
    public void UpdateLandParticle(Platform platform)
    {
		if (land)
		{
			em = land.emission;
			em.enabled = false;
			land = null;
		}

    	if(!platform || !platform.soundSet.LandParticle)
    		return;
    	
		if(!landList.TryGetValue(platform.soundSet, out land))
    	{
			land = Instantiate(platform.soundSet.LandParticle).GetComponent<ParticleSystem>();
            ParticleSystem.MainModule main = land.main;
            main.startColor = platform.soundSet.LandColor;
			landList.Add(platform.soundSet, land);
            land.transform.parent = RuntimeObjectHolder.instance;
    	}

        land.transform.position = player.rig.position;
        em = land.emission;
        em.enabled = true;
        land.Emit(landBurst);
    }

    /// <summary>
    /// Fires an initial burst along the platform's right axis just above the player and sets
    /// isSliding so OnStateUpdate keeps emitting.
    /// </summary>
    void UpdateSlideParticle()
    {
        if (slide)
        {
            em = slide.emission;
            em.enabled = false;
            slide = null;
        }

        if (!lastPlatform || !lastPlatform.soundSet.SlideParticle)
            return;

        if (!slideList.TryGetValue(lastPlatform.soundSet, out slide))
        {
            slide = Instantiate(lastPlatform.soundSet.SlideParticle).GetComponent<ParticleSystem>();
            ParticleSystem.MainModule main = slide.main;
            main.startColor = lastPlatform.soundSet.SlideColor;
            slideList.Add(lastPlatform.soundSet, slide);
            slide.transform.parent = RuntimeObjectHolder.instance;
        }

        slide.transform.forward = lastPlatform.transform.right;
        slide.transform.position = player.transform.position + Vector3.up * 0.025f;
        slide.Emit(slideBurst);
        isSliding = true;
    }

    /// <summary>
    /// Stop halts emission while live particles finish; reparenting stops the system from following
    /// the player.
    /// </summary>
    void StopMove()
    {
        if (move)
        {
            move.Stop();
            move.transform.parent = RuntimeObjectHolder.instance;
            move = null;
        }
    }
}
