/*
 * Colours its renderer's material red at load, if it has a renderer.
 */
using UnityEngine;

public class CuboDeLaMuerte : MonoBehaviour {

    void Awake()
    {
        if(this.GetComponent<Renderer>() != null)
            this.GetComponent<Renderer>().material.color = Color.red;
    }
}
