/*
 * Builds the chosen character at startup. Awake picks a model index, instantiates that model
 * beside this object and gives the parent Animator the matching controller and avatar. It then
 * sets the material, render queue, stencil and layer, and points the CopyPosition components at
 * the model's LookTransform slots. The static GetCachedTransform methods hand those slots to other
 * components. The instance getter can run Awake early when another script asks first, and the
 * initiated flag stops the full setup from running twice.
 */
using UnityEngine;

public class ModelSelectorSystem : MonoBehaviour
{
    public enum CharacterModel
    {
        Chack,
        Julie
    }

    public bool useModelSelectorSystem;
    public bool loadOpposite;
    public bool loadSelectedCharacter = true;
    public CharacterModel defaultCharacter;
    /// <summary>
    /// models, avatars, controllers and modelMaterial are all indexed by the selected index, so
    /// each needs an entry for every index that can be picked.
    /// </summary>
    public GameObject[] models;
    public Avatar[] avatars;
    public RuntimeAnimatorController[] controllers;
    public Material[] modelMaterial;

    //Layer
    [Range(0, 31)]
    public int layer = 9;
    public bool levelQueue;
    public bool levelStencil;
    public int queue;
    public int stencil;

    [HideInInspector]
    public GameObject currentModel;
    public CopyPosition[] copyFromAnimatedModel;
    /// <summary>
    /// Parallel to copyFromAnimatedModel: entry i gives the slot for component i.
    /// </summary>
    public LookTransform.LookTarget[] copyTargetAnimated;

    public CopyPosition[] copyPositionFromModel;
    public LookTransform.LookTarget[] copyTarget;

    public string layerName;

    private LookTransform cachedTransforms;
    private Animator anim;

    private static ModelSelectorSystem _instance;

    public static ModelSelectorSystem instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ModelSelectorSystem>();
                if (_instance != null)
                {
                    // Lets callers use the model before Unity's own Awake has run for this object.
                    _instance.Awake();
                }
            }
            return _instance;
        }

        private set { _instance = value; }
    }

    public static int finalSelectedModel
    {
        get
        {
            return instance.finalSelected;
        }
    }

    int finalSelected;

    bool initiated;

    void Awake()
    {
        if (initiated)
            return;
        instance = this;
        // Returns before initiated is set, so later Awake calls reach this point again.
        if (!useModelSelectorSystem)
            return;
        anim = GetComponentInParent<Animator>();

        finalSelected = 0;
        if (loadSelectedCharacter)
        {
            finalSelected = GlobalConfig.SelectedModel();
        }
        else
        {
            finalSelected = (int) defaultCharacter;
        }
        if (loadOpposite)
        {
            // Swaps the choice: 0 becomes 1 and any other index becomes 0, so a selected 1 loads
            // model 0.
            finalSelected = finalSelected != 0 ? 0 : 1;
        }

        currentModel = Instantiate(models[finalSelected]);
        Transform current = currentModel.transform;
        // Placed at the parent's origin with no rotation and unit scale, as a sibling of this
        // object.
        current.parent = transform.parent;
        current.localPosition = Vector3.zero;
        current.localEulerAngles = Vector3.zero;
        current.localScale = Vector3.one;

        anim.runtimeAnimatorController = controllers[finalSelected];
        anim.avatar = avatars[finalSelected];
        anim.enabled = true;

        Renderer mesh = current.GetComponentInChildren<Renderer>();
        // Only the first Renderer found receives the material, queue and stencil.
        mesh.material = modelMaterial[finalSelected];
        if (levelQueue)
        {
            mesh.material.renderQueue = queue;
        }
        if (levelStencil)
        {
            mesh.material.SetInt("_Stencil", stencil);
        }     
        cachedTransforms = currentModel.GetComponent<LookTransform>();
        for (int i = 0, nb = copyFromAnimatedModel.Length; i < nb; i++)
        {
            CopyPosition cp = copyFromAnimatedModel[i];
            cp.target = cachedTransforms.transforms[(int)copyTargetAnimated[i]];
        }
        for (int i = 0, nb = copyPositionFromModel.Length; i < nb; i++)
        {
            CopyPosition cp = copyPositionFromModel[i];
            cp.target = cachedTransforms.transforms[(int)copyTarget[i]];
        }

        // Every renderer in the model gets the configured layer.
        Renderer[] renderers = currentModel.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            rend.gameObject.layer = layer;
        }
        initiated = true;
    }

    public static Transform GetCachedTransform()
    {
        return instance != null ? instance.cachedTransforms.transform : null;
    }

    public static Transform GetCachedTransform(LookTransform.LookTarget target)
    {
        return instance != null ? instance.cachedTransforms.transforms[(int) target] : null;
    }

    public static LookTransform GetLookTransform()
    {
        return instance.cachedTransforms;
    }
}
