/*
 * Shows a frame-rate readout and a scrolling bar graph when the saved display setting is on.
 * Update counts frames over one-second windows for the number and colours the background by the
 * red and yellow thresholds. Each frame it also shifts every bar right and reuses the oldest bar
 * at the origin for the current frame. ShowFPS toggles the displays and the component together,
 * and RevealFPS flips the setting after three quick calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class FPSCounter : MonoBehaviour {
	#region FPS count variables
	private int frames;
	private float timePassed;
	private float lastTime;
	#endregion
	
	public GameObject[] fpsDisplayers;
	public UITexture background;
	public UILabel fps;
	public UITexture[] textures;
	public int yellow = 45, red = 24;
	private Queue<UITexture> textureQueue = new Queue<UITexture>();
	public UIButton hiddenButton;
	
	int touches = 0;
	float startTouchTime = 0f;

	void Awake() {
		foreach(UITexture tex in textures)
			textureQueue.Enqueue(tex);
		
		ShowFPS();
	}
	
	void Update () {
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		timePassed += deltaTime;
		
		frames ++;
		
		// Subtracting one second instead of resetting keeps the overshoot, so windows stay one
		// second long on average.
		if (timePassed >= 1f) {
			fps.text = "" + frames;
			
			if (frames < red) {
				background.color = Color.red;
			}
			else if (frames < yellow) {
				background.color = Color.yellow;
			}
			else {
				background.color = Color.green;
			}
			
			frames = 0;
			timePassed --;
		}
		
		int currentFps = (int)(1 / deltaTime);
		lastTime = Time.realtimeSinceStartup;
		foreach(UITexture tex in textures) {
			tex.transform.localPosition += Vector3.right * 10;
		}
		// The queue cycles the textures oldest first, so the reused bar is placed at zero while
		// the others move right by 10 each frame.
		UITexture poppedTexture = textureQueue.Dequeue();
		poppedTexture.transform.localPosition = Vector3.zero;
		if (currentFps < red) {
			poppedTexture.color = Color.red;
		}
		else if (currentFps < yellow) {
			poppedTexture.color = Color.yellow;
		}
		else {
			poppedTexture.color = Color.green;
		}
		// Scales the frame rate to pixels, e.g. 60 fps gives a height of 100.
		poppedTexture.height = (int)(currentFps * 1.6666666666666666666666666666667f);
		textureQueue.Enqueue(poppedTexture);
	}

	public void ToggleFPS() {
		GlobalConfig.SaveFPS(!GlobalConfig.DisplayFPS());
		ShowFPS ();
	}

	public void RevealFPS() {
		// Counting restarts when more than one second has passed since the first call of a run, so
		// three calls must fall within that second.
		if (Time.time - startTouchTime > 1f) {
			startTouchTime = Time.time;
			touches = 0;
		}
		touches++;
		if (touches >= 3) {
			ToggleFPS();
			hiddenButton.gameObject.SetActive(false);
		}
	}
	
	private void ShowFPS () {
		bool display = GlobalConfig.DisplayFPS ();
		
		foreach (GameObject fpsDisplayer in fpsDisplayers) {
			fpsDisplayer.SetActive (display);
		}
		enabled = display;
		// Resets the reference time so the first measured frame after enabling does not include
		// the time spent disabled.
		lastTime = Time.realtimeSinceStartup;
	}
}
