/*
 * Drives the level-select camera. OnButtonClicked records the level and enables the component, and
 * Update then eases the camera toward levels[level-1] and pulls its near plane toward 1. When
 * LevelButton reports via OnRatateEnd, a level that is allowed loads one second later through its
 * button. A level that is not allowed shows the purchase screen, which can call OnRotateEndAction
 * later. Starting a load resets everything.
 */
using UnityEngine;

public class LevelSelectorContinue: MonoBehaviour, ILoadingScreen {
    public static int currentLevel = -1;
    private int onAdfinishedLoadLevel = -1;

    private void Start() {
        // Starts disabled so that Update runs only after a click.
        enabled = false;

        LoadingScreen.AddLoadingScreenListener(this);
        camComponent = cam.GetComponent<Camera>();
    }

    public Transform cam;
    public MonoBehaviour[] disableBehaviours;
    public Transform[] levels;
    public LevelButton[] buttons;

    /// <summary>
    /// Aviso de LevelButton que la carretera está lista
    /// </summary>
    public void OnRatateEnd() {
        if(currentLevel == -1) {
            return;
        }

        // The level is kept here because the else branch clears currentLevel to stop the camera
        // move, and OnRotateEndAction restores it from this field.
        onAdfinishedLoadLevel = currentLevel;

        //si puede entrar o si ya ha comprado el juego entrar en el nivel
        if(currentLevel <= 2 || AdManager.CanEnterLevel(currentLevel) || BuyGame.instance.WasPurchased()) {
            OnRotateEndAction();
        }
        //si no mostrar información de compra
        else {
            currentLevel = -1;
            UIBuyGame.instance.ShowBuyScreen(onAdfinishedLoadLevel, new EventDelegate(this, "OnRotateEndAction"));
        }
    }

    private void OnRotateEndAction() {
        currentLevel = onAdfinishedLoadLevel;
        
        enabled = true;

        foreach(MonoBehaviour b in disableBehaviours) {
            b.enabled = false;
        }

        // Invoke calls LoadLevel by name after one second.
        Invoke("LoadLevel", 1);
    }

    /// <summary>
    /// Aviso de LevelButton de que se ha pinchado un botón y no se ha entrado en el nivel
    /// </summary>
    /// <param name="level"></param>
    public void OnButtonClicked(int level) {
        currentLevel = level;

        enabled = true;

        foreach(MonoBehaviour b in disableBehaviours) {
            b.enabled = false;
        }
    }

    private void LoadLevel() {
        // Levels are numbered from 1, and this guard keeps the index inside buttons.
        if(currentLevel > 0 && currentLevel <= buttons.Length) {
            buttons[currentLevel - 1].WaitOneSecond();
        }
    }

    private void Update() {
        if(currentLevel == -1) {
            return;
        }

        Quaternion fromRotation = cam.rotation;

        // LookAt finds the full target rotation, and the Lerp from the saved rotation applies only
        // a deltaTime fraction of it each frame.
        cam.LookAt(levels[currentLevel - 1], Vector3.up);
        cam.rotation = Quaternion.Lerp(fromRotation, cam.rotation, Time.deltaTime);

        cam.position = Vector3.Lerp(cam.position, levels[currentLevel - 1].position, Time.deltaTime);

        camComponent.nearClipPlane = Mathf.Lerp(camComponent.nearClipPlane, 1, Time.deltaTime);
       
    }
    private Camera camComponent;

    /// <summary>
    /// Clearing the level stops the camera move as soon as loading begins.
    /// </summary>
    public void OnLoadStart() {
        currentLevel = -1;

        enabled = false;
    }

    public void OnLoadEnd() {
    }

}
