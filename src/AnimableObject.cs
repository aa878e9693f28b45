/*
 * Plays a cycle of Animator states, advancing one state per activation and wrapping at the end of
 * the list. Activations are queued in calls as coroutines that run one at a time. Each waits out
 * any running transition, crossfades to the next state, removes itself and starts the next queued
 * call. Respawning clears the queue and goes back to the starting state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimableObject : MonoBehaviour, IActivable, IRespawn {

	public int currentAnimation;
	public bool respawnable;
	public string[] animationsNameOrder;
	public float crossFadeDuration = .1f;
	[Tooltip("If left empty it will look for the Animator in this object")]
	public Animator anim;
	public bool activateOnRestart;
	public bool playOnAwake = true;

	private int startAnimation;
	private int[] animationList;

	private List<IEnumerator> calls = new List<IEnumerator>();

	void Awake(){
		startAnimation = currentAnimation;
		if(!anim)
			anim = GetComponent<Animator>();
		// State names are hashed once, so later crossfades look states up by int.
		animationList = new int[animationsNameOrder.Length];
		for(int i = 0; i < animationsNameOrder.Length; i++){
			animationList[i] = Animator.StringToHash(animationsNameOrder[i]);
		}
		if(playOnAwake)
			anim.CrossFadeInFixedTime(animationList[currentAnimation],0.1f);
		else
			currentAnimation--;
		if(respawnable)
			Respawn.AddToRespawnList(this,1000);
	}

	IEnumerator NextAnimation(){
		while(anim.IsInTransition(0)){
			yield return null;
		}
		currentAnimation++;
		if(currentAnimation >= animationList.Length)
			currentAnimation = 0;
		else if(currentAnimation < 0)
			currentAnimation = animationList.Length-1;
		anim.CrossFadeInFixedTime(animationList[currentAnimation],crossFadeDuration);
		// The finished call always sits at index 0, so it is removed before the next one is
		// started.
		calls.RemoveAt(0);
		if(calls.Count > 0)
			StartCoroutine(calls[0]);
	}

	public void OnActivatorEnter(){
		calls.Add(NextAnimation());
		// Only a lone call is started here; any later call is started by the call before it.
		if(calls.Count == 1)
			StartCoroutine(calls[0]);
	}

	public void OnActivatorRestart(){
		if(activateOnRestart)
			OnActivatorEnter();
	}

	public void ReInit(){
		if(respawnable){
			calls.Clear();
			StopAllCoroutines();
			currentAnimation = startAnimation;
			if(playOnAwake)
				anim.Play(animationList[currentAnimation]);
			else
				currentAnimation--;
		}
	}
}
