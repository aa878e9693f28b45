/*
 * Drives a skybox material that holds two six-face texture sets and a _Fade value. Init loads the
 * same entry into both sets. TransitionTo copies set 2 into set 1, loads the new entry into set 2
 * and enables Update. Update counts _Fade down from 1 to 0 over the given time, then disables the
 * component. OnDestroy restores the shared material from the copy made on the first Init.
 */
using UnityEngine;

public class SkyboxChanger2 : MonoBehaviour,IActivable {  

	private float _time;
	private float _targetTime;
	private float _fade;
	private Material prev;
	private int nextIndex;

	public Material material;
	public SkyboxTextures[] skyboxes;
	public int initial;
	public bool activable;
	public bool startOnAwake = true;
	public float defaultTime = 1;

	int frontTex1;
	int backTex1;
	int upTex1;
	int downTex1;
	int rightTex1;
	int leftTex1;
	int frontTex2;
	int backTex2;
	int upTex2;
	int downTex2;
	int rightTex2;
	int leftTex2;
	int fade;

	// Use this for initialization
	public void Awake(){		
		// Shader property IDs are looked up once, so the per-frame SetFloat and the texture swaps
		// skip string lookups.
		frontTex1 = Shader.PropertyToID("_FrontTex1");
		backTex1 = Shader.PropertyToID("_BackTex1");
		upTex1 = Shader.PropertyToID("_UpTex1");
		downTex1 = Shader.PropertyToID("_DownTex1");
		rightTex1 = Shader.PropertyToID("_RightTex1");
		leftTex1 = Shader.PropertyToID("_LeftTex1");
		frontTex2 = Shader.PropertyToID("_FrontTex2");
		backTex2 = Shader.PropertyToID("_BackTex2");
		upTex2 = Shader.PropertyToID("_UpTex2");
		downTex2 = Shader.PropertyToID("_DownTex2");
		rightTex2 = Shader.PropertyToID("_RightTex2");
		leftTex2 = Shader.PropertyToID("_LeftTex2");
		fade = Shader.PropertyToID("_Fade");
		if(startOnAwake)
			Init();
	}

	public void Init(){
		// Snapshot of the shared material, taken on the first Init only, so OnDestroy can put its
		// properties back after runtime edits.
		if(prev == null)
			prev = new Material(material);
		SkyboxTextures current = skyboxes[initial];
		material.SetTexture(frontTex1,current.front);
		material.SetTexture(backTex1,current.back);
		material.SetTexture(upTex1,current.top);
		material.SetTexture(downTex1,current.bottom);
		material.SetTexture(rightTex1,current.right);
		material.SetTexture(leftTex1,current.left);
		material.SetTexture(frontTex2,current.front);
		material.SetTexture(backTex2,current.back);
		material.SetTexture(upTex2,current.top);
		material.SetTexture(downTex2,current.bottom);
		material.SetTexture(rightTex2,current.right);
		material.SetTexture(leftTex2,current.left);
		nextIndex = initial+1;
		// Stays disabled until a transition starts, so Update leaves the fade alone.
		enabled = false;
	}

	// Update is called once per frame
	public void Update () {
		// The fade is computed before the time drops, so it trails by a frame. With time 2 and
		// 0.02 s frames, the first frame sets 1 and the next sets 0.99.
		_fade = _time/_targetTime;
		_time -= Time.deltaTime;
		if(_time < 0){
			_fade = 0;
			enabled = false;
		}
		material.SetFloat(fade,_fade);
	}

	public void TransitionTo(int index, float time){
		SkyboxTextures current = skyboxes[index];
		// The current target set becomes the starting set, and the fade restarts at 1.
		material.SetTexture(frontTex1,material.GetTexture(frontTex2));
		material.SetTexture(backTex1,material.GetTexture(backTex2));
		material.SetTexture(upTex1,material.GetTexture(upTex2));
		material.SetTexture(downTex1,material.GetTexture(downTex2));
		material.SetTexture(rightTex1,material.GetTexture(rightTex2));
		material.SetTexture(leftTex1,material.GetTexture(leftTex2));
		material.SetTexture(frontTex2,current.front);
		material.SetTexture(backTex2,current.back);
		material.SetTexture(upTex2,current.top);
		material.SetTexture(downTex2,current.bottom);
		material.SetTexture(rightTex2,current.right);
		material.SetTexture(leftTex2,current.left);;
		_time = time;
		_targetTime = time;
		_fade = _time/_targetTime;
		material.SetFloat(fade,_fade);
		enabled = true;
	}

	void OnDestroy(){
		// Nothing to restore if Init never ran.
		if(prev == null)
			return;
		material.CopyPropertiesFromMaterial(prev);
		Destroy(prev);
	}

	public void OnActivatorEnter(){
		if(!activable)
			return;
		// Goes to the entry after initial over defaultTime seconds.
		TransitionTo(nextIndex,defaultTime);
	}

	public void OnActivatorRestart(){}
}
