// Stand-in of NGUI (add-on): UICamera, marking the camera that draws the UI.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour {
    static readonly List<UICamera> list = new List<UICamera>();

    // The first enabled UI camera; with none in the scene, the main camera.
    public static Camera mainCamera {
        get { return list.Count > 0 ? list[0].GetComponent<Camera>() : Camera.main; }
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }
}
