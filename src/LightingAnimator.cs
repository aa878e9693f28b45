/*
 * Drives the animator's Timer parameter from a counter that grows every frame, and damps the value
 * only while the counter is below 2.
 */
using UnityEngine;

public class LightingAnimator : MonoBehaviour {
	public float dampTime = 0.5f;
	
	private Animator anim;
	private int idTimer;
	
	private float timer = float.MaxValue;
	// Use this for initialization
	void Awake () {
		anim = GetComponent<Animator>();
		idTimer = Animator.StringToHash("Timer");
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		
		if(timer >= 2f)
			anim.SetFloat(idTimer, timer);
		else
			anim.SetFloat(idTimer, timer, dampTime, Time.deltaTime);
	}
	
	public void Play(){
		// Example: a timer of 2.5 becomes 1.5, so the parameter eases by dampTime. From the
		// starting float.MaxValue it becomes 2 and is set directly.
		timer = Mathf.Clamp(timer-1f, 0f, 2f);
	}
}
