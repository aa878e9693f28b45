/*
 * Fades the scene's ambient sky, equator and ground colors from their current values to the
 * configured colors scaled by intensity. The component stays disabled until a collider on layer 9
 * enters its trigger, or, when isNotify is set, until OnEnd is called. StartChanger snapshots the
 * current RenderSettings colors and enables Update, which then writes the interpolated colors.
 * With deadLock set, instances share static tickets, so started fades run one after another in
 * start order.
 */
using UnityEngine;

public class AmbientGradientChanger : MonoBehaviour, INotify {
	/// <summary>
	/// queue is the ticket that may run now and nextQueue is the next ticket handed out; both start
	/// at int.MinValue and only grow.
	/// </summary>
	private static int queue = int.MinValue;
	private static int nextQueue = int.MinValue;

	public Color sky;
	public Color equator;
	public Color ground;
	[Range(0, 1)]
	public float intensity;

	public float deltaLerpTime = 0.1f;
	public float lerpTime = 1.0f;
	
	public bool isNotify;
	public bool reEnable;
	public bool deadLock;

	private float currentTime;
	private float currentDeltaTime;

	private Color startSky, startEquator, startGround;
	private Color endSky, endEquator, endGround;
	private float percentage;
	
	private bool changed;

	private int queuedNum;

	void Awake () {
		enabled = false;
	}

	void Update () {
		// A deadLock fade waits while another ticket holds the turn, and disables itself if its
		// ticket is already behind. Example: tickets MinValue and MinValue+1 start together; the
		// second idles until the first finishes and increments queue.
		if(deadLock && queuedNum != queue) {
			if(queuedNum < queue) {
				enabled = false;
			}
			return;
		}
		currentDeltaTime += Time.deltaTime;
		currentTime += Time.deltaTime;
		// Colors change only every deltaLerpTime seconds, so lerpTime 1 with deltaLerpTime 0.1
		// gives about ten visible steps, and the final step forces percentage to 1.
		if (currentDeltaTime >= deltaLerpTime) {
			currentDeltaTime -= deltaLerpTime;
			percentage = currentTime / lerpTime;
			if (currentTime >= lerpTime) {
				enabled = false;
				// Without reEnable the fade runs once: changed blocks later triggers and the
				// object is deactivated.
				if(!reEnable) {
					changed = true;
					gameObject.SetActive(false);
				}
				percentage = 1;
				currentDeltaTime = 0;
				currentTime = 0;
				if(deadLock) {
					queue++;
				}
			}
			
			RenderSettings.ambientSkyColor = ColorLerp(startSky, endSky);
			RenderSettings.ambientEquatorColor = ColorLerp(startEquator, endEquator);
			RenderSettings.ambientGroundColor = ColorLerp(startGround, endGround);
		}
	}
	
	private Color ColorLerp(Color from, Color to) {
		return Color.Lerp(from, to, percentage);
	}
	
	void OnTriggerEnter(Collider c)
	{
		if(enabled || changed || isNotify) {
			return;
		}
		if(c.gameObject.layer == 9) {
			StartChanger();
		}
	}
	
	private void StartChanger() {
		if(deadLock) {
			queuedNum = nextQueue;
			nextQueue++;
		}
		enabled = true;
		startSky = RenderSettings.ambientSkyColor;
		startEquator = RenderSettings.ambientEquatorColor;
		startGround = RenderSettings.ambientGroundColor;
		endSky = sky * intensity;
		endEquator = equator * intensity;
		endGround = ground * intensity;
	}
	
	#region INotify implementation

	public void OnEnd ()
	{
		StartChanger();
	}

	public void OnStart ()
	{
	}

	public void OnReturn ()
	{
	}

	public void OnCancel ()
	{
	}

	public void OnExit ()
	{
	}

	#endregion
	
}
