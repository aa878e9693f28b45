/*
 * Blends fog colour, fog distances and optionally the main camera's background from their current
 * values toward this object's targets over lerpTime seconds. It starts when an object on layer 9
 * enters its trigger, or through OnEnd when isNotify is set, and may first stop whichever changer
 * is active. Update applies the blend in steps of deltaLerpTime rather than every frame.
 */
using UnityEngine;

public class FogChanger : MonoBehaviour, INotify {
	public float deltaLerpTime = 0.1f;
	public float lerpTime = 1f;
	
    private static FogChanger activeInstance;
    [Header("Only for linear fog")]
    public Color fogColor;
    public float fogStartDistance;
    public float fogEndDistance;
    public bool changeCamBackground;
    public Color backgroundColor;
    public bool isNotify;
    public bool reEnable;
    public bool stopOtherChanger;
    

	private float currentTime;
	private float currentDeltaTime;
	private Color startFogColor;
    private Color startBackgroundColor;
	private float startFogStartDistance;
    private float startFogEndDistance;
	private float percentage;
	private bool changed;

    private Camera cam;

	void Awake() {
		// Disabled until StartChanger, so Update does nothing while idle.
		enabled = false;
        cam = Camera.main;
	}

	void Update() {
		currentDeltaTime += Time.deltaTime;
		currentTime += Time.deltaTime;

		if (currentDeltaTime >= deltaLerpTime) {
		    currentDeltaTime -= deltaLerpTime;

			percentage = currentTime / lerpTime;
			// StopChanger sets percentage to 1 before the lines below run, so the last step lands
			// exactly on the targets; lerpTime 1 and deltaLerpTime 0.1 give about ten steps.
			if (currentTime >= lerpTime)
				StopChanger();

			RenderSettings.fogColor = Color.Lerp(startFogColor, fogColor, percentage);
            RenderSettings.fogStartDistance = Mathf.Lerp(startFogStartDistance, fogStartDistance, percentage);
            RenderSettings.fogEndDistance = Mathf.Lerp(startFogEndDistance, fogEndDistance, percentage);
            if (changeCamBackground)
                cam.backgroundColor = Color.Lerp(startBackgroundColor, backgroundColor, percentage);
		}
	}
    #region Editor Methods
    [EditorButton]
    private void GetFogValues()
    {
        fogColor = RenderSettings.fogColor;
        fogStartDistance = RenderSettings.fogStartDistance;
        fogEndDistance = RenderSettings.fogEndDistance;
    }
    #endregion

	void OnTriggerEnter(Collider c) {
        if (enabled || changed || isNotify)
			return;
		if (c.gameObject.layer == 9)
			StartChanger();
	}
	
	void StartChanger() {
        // An interrupted changer keeps its partial blend, which then becomes this one's start
        // values.
        if (stopOtherChanger && activeInstance != null)
            activeInstance.StopChanger();

        activeInstance = this;
		enabled = true;
		startFogColor = RenderSettings.fogColor;
		startFogStartDistance = RenderSettings.fogStartDistance;
		startFogEndDistance = RenderSettings.fogEndDistance;
        startBackgroundColor = cam.backgroundColor;
	}
	
	void StopChanger() {
        enabled = false;
		// Without reEnable the changer is one-shot: changed blocks further triggers and the object
		// is deactivated.
		if (!reEnable) {
            changed = true;
            gameObject.SetActive(false);
        }
		percentage = 1f;
		currentDeltaTime = 0;
		currentTime = 0;

        if (activeInstance == this)
            activeInstance = null;
	}

	#region
	public void OnEnd() {
		StartChanger();
	}
	
	public void OnStart() {}
	public void OnReturn() {}
	public void OnCancel() {}
	public void OnExit() {}

	#endregion
}
