/*
 * When activated, it shows the closing loading screen and puts the UI camera over the game camera
 * with the configured depth and clear flags. It keeps the listed objects through the scene change,
 * then loads levelName asynchronously after startLoadingDelay seconds; restart does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class LevelLoad : MonoBehaviour, IActivable
{
    public string levelName;
    public float startLoadingDelay = 7;
    public Camera camUI;
    public Camera camGame;

    public float camUIDepth = 15;
    public CameraClearFlags
        camUIClearFlags = CameraClearFlags.SolidColor,
        camGameClearFlags = CameraClearFlags.Depth;

    public GameObject loadginScreenClose;
    public GameObject[] objectsToKeep;

    #region IActivable implementation	

    public void OnActivatorEnter()
    {
        loadginScreenClose.SetActive(true);
        camUI.gameObject.SetActive(true);
        camUI.depth = camUIDepth;
        camUI.clearFlags = camUIClearFlags;
        camGame.clearFlags = camGameClearFlags;
        foreach (GameObject go in objectsToKeep)
        {
            DontDestroyOnLoad(go);
        }

        // Invoke finds StartLoading by its name string, so renaming that method breaks the delayed
        // load.
        Invoke("StartLoading", startLoadingDelay);
    }

    void StartLoading()
    {
        SceneManager.LoadSceneAsync(levelName);
    }

    public void OnActivatorRestart()
    {

    }

    #endregion
}
