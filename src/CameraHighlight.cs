/*
 * Runs a timed highlight effect: Highlight darkens the view with a filter object, shows platforms
 * through a second camera, and schedules HighlightEnd and FadeOutEnd to fade the filter back and
 * undo its changes. The component's enabled flag marks a running effect, so Update drives the fade
 * only while active and Highlight ignores calls until FadeOutEnd clears it. ReInit ends a running
 * effect at once, and OnActivatorEnter calls it before toggling whether highlights are allowed.
 */
using UnityEngine;

public class CameraHighlight : MonoBehaviour, IRespawn, IActivable {
    public static CameraHighlight instance;

    [Tooltip("0 = current, 1 = current + current.next, 2 = current + current.next + current.next.next... etc.")]
	public int platformsToHightlight = 1;
	public float fadeDuration;
	public float highlightDuration;
	[Space(10)]
	public MonoBehaviour[] otherEffects;
    public Camera highlightCamera;
    public Camera filterCamera;

	private Camera cam;
	private float currentTime;
	private float fadeDir;
	private Platform highlighted;
	public Renderer filterObject;
	private Material filterMaterial;
    public Color filterColor = new Color(0, 0, 0, 0.65f);
    public Platform[] specialHighlight;
    public ParticlePlayer particles;

    private bool highlightEnable;

    public void Awake() {
        // A newer instance destroys the previous CameraHighlight component, not its GameObject,
        // and takes the static slot.
        if (instance) Destroy(instance);
        instance = this;

        cam = GetComponent<Camera>();
        // The main camera starts out also drawing the highlight layers; Highlight removes them
        // with XOR and FadeOutEnd ORs them back.
        cam.cullingMask |= highlightCamera.cullingMask;
        filterCamera.enabled = highlightCamera.enabled = false;
		filterObject.enabled = false;
		filterMaterial = filterObject.sharedMaterial;
		Color tempColor = filterColor;
		tempColor.a = 0;
		filterMaterial.color = tempColor;

        Respawn.AddToPreRespawnList(this);
        highlightEnable = true;
	}

	public void Highlight() {
        if (!highlightEnable)
            return;
        if (enabled) return;

        filterCamera.enabled = highlightCamera.enabled = filterObject.enabled = enabled = true;
		
		currentTime = 0;
		fadeDir = 1;
		
        // Uses the platform the player last stood on when it currently has none.
        highlighted = PlayerDot.instance.platform != null ? PlayerDot.instance.platform : PlayerDot.instance._lastPlatform;
		if (highlighted != null) highlighted.Highlight(platformsToHightlight);

        if (RuntimeObjectHolder.platforms != null)
		    for(int i = 0; i < RuntimeObjectHolder.platforms.Count; i++) {
                var p = RuntimeObjectHolder.platforms[i];
                if (p == null) {
                    RuntimeObjectHolder.platforms.RemoveAt(i);
                    // Null entries are pruned in place; stepping i back keeps the element that
                    // slid into slot i from being skipped.
                    i--;  
                    continue;
                }
				// Platforms already lit by the call above are skipped so they are not highlighted
				// twice.
				if (p.highlighted) continue;
				p.Highlight(0);
            }
        foreach (var p in specialHighlight)
        {
            if (p == null || p.highlighted) continue;
            p.Highlight(0);
        }
       
		Invoke("HighlightEnd", fadeDuration + highlightDuration);
		// With fadeDuration 0.5 and highlightDuration 2, the fade-out starts at 2.5 s and
		// everything is restored at 3 s.
		Invoke("FadeOutEnd", fadeDuration + highlightDuration + fadeDuration);

		cam.cullingMask ^= highlightCamera.cullingMask;
		foreach(var e in otherEffects)
			e.enabled = false;

        if (particles != null)
            particles.Play();
	}

	void HighlightEnd() {
		fadeDir = -1;
        if (particles != null)
            particles.Stop();
	}

	void FadeOutEnd() {
		enabled = false;
		filterObject.enabled = false;

		if (highlighted != null)
			highlighted.Unhighlight(platformsToHightlight);

		if (RuntimeObjectHolder.platforms != null)
		    for(int i = 0; i < RuntimeObjectHolder.platforms.Count; i++) {
                var p = RuntimeObjectHolder.platforms[i];
                if (p == null) {
                    RuntimeObjectHolder.platforms.RemoveAt(i);
                    i--;
                    continue;
                }
				if (!p.highlighted) continue;
				p.Unhighlight(0);
			}
        foreach(var p in specialHighlight) {
            if (p == null || !p.highlighted) continue;
            p.Unhighlight(0);
        }

        cam.cullingMask |= highlightCamera.cullingMask;
        filterCamera.enabled = highlightCamera.enabled = false;
        foreach(var e in otherEffects)
			e.enabled = true;
	}
	
	void Update() {
		currentTime = Mathf.Clamp(currentTime + Time.deltaTime * fadeDir, 0, fadeDuration);
		Color materialColor = filterMaterial.color;
        // currentTime is clamped to [0, fadeDuration], so alpha runs between 0 and filterColor.a;
        // halfway through a 0.5 s fade with alpha 0.65 it is 0.325.
        materialColor.a = Mathf.Lerp(0, filterColor.a, currentTime / fadeDuration);
		filterMaterial.color = materialColor;
	}

	public void ReInit() {
		if (!enabled) return;
		CancelInvoke();
		if (particles != null)
			particles.Stop();
		Color materialColor = filterMaterial.color;
        materialColor.a = 0;
        filterMaterial.color = materialColor;
		FadeOutEnd();
	}

    #region Activable
    public void OnActivatorEnter() {
        ReInit();
        highlightEnable = !highlightEnable;
    }

    public void OnActivatorRestart() {
    }
    #endregion


}
