using System.Collections.Generic;
using UnityEngine;

public class ObbSceneController : MonoBehaviour
{
    public string sceneToLoad = "MainMenu";

    public UIPlayTween showMessageDownload;
    public UIPlayTween showMessagePermission;
    public UIPlayTween showMessageErrorWithObb;

    [TextArea]
    public string spanishText;

    public UILabel errorLabel;
    [Header("Editor test values")]
    public bool testPermissionMessage;
    public bool testExpPath;
    public bool testMainPath;
    public bool testLoadError;

    /// <summary>
    /// Cached by CheckIfObbExists so LoadLevel can keep re-querying the main path from it.
    /// </summary>
    private string expPath;
    private bool permissionGranted;
    /// <summary>
    /// Blocks a second load while one is running or done, for example when a permission callback
    /// runs CheckIfObbExists again.
    /// </summary>
    private bool loadStarted;

    System.Collections.IEnumerator Start()
    {
        NoodlePermissionGranter.PermissionRequestCallback += OnPermissionGranted;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (Application.systemLanguage == SystemLanguage.Spanish)
            errorLabel.text = spanishText;
        
        // Delays the first check by one second; the callback is already subscribed, so a
        // permission result arriving earlier can start a check first.
        yield return new WaitForSeconds(1f);
        CheckIfObbExists();
    }

    private void OnPermissionGranted(bool granted)
    {
        permissionGranted = granted;
        if (granted)
        {
            showMessagePermission.Play(false);
            CheckIfObbExists();
        }
        else
        {
            Debug.LogError("Permission READ_EXTERNAL_STORAGE not granted");
        }
    }

    private void OnDestroy()
    {
        NoodlePermissionGranter.PermissionRequestCallback -= OnPermissionGranted;
    }

    [EditorButton]
    private void CheckIfObbExists()
    {
        expPath = GooglePlayDownloader.GetExpansionFilePath();

        // Only null counts as missing here; an empty string goes on to the main-path lookup.
        if (expPath == null)
        {
            if (!permissionGranted)
                showMessagePermission.Play(true);
            else
            {
                showMessageErrorWithObb.Play(true);
                Debug.LogError("Can't find path to OBB storage and Permission is granted");
            }
        }
        else
        {
            var mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            if (mainPath != null)
            { 
                // The main path was found just above, but LoadLevel looks it up again and polls
                // every half second while it is null.
                StartCoroutine(LoadLevel());
            }
            else
            {
                showMessageErrorWithObb.Play(true);
                Debug.LogError("Can't find OBB");
            }
        }
    }

    System.Collections.IEnumerator LoadLevel()
    {
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        // Example: if the first two lookups return null, the load starts after about one second of
        // polling; if no path ever appears, this loop keeps waiting.
        while (mainPath == null)
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        }
        if (!loadStarted)
        {
            loadStarted = true;
            string uri = "file://" + mainPath;
            var www = WWW.LoadFromCacheOrDownload(uri, 0);
            
            yield return www;
            if (www.error == null)
                UnityEngine.SceneManagement.SceneManager.LoadScene(sceneToLoad);
            else
            {
                // Cleared so a later permission callback can start a fresh load attempt.
                loadStarted = false;
                Debug.LogError("Error while loading OBB " + www.error);
                showMessageErrorWithObb.Play(true);
            }
            // Disposed on both success and failure, after the scene load has been requested.
            www.Dispose();
        }
    }

   

    public void OnAcceptDownload()
    {
    }

    public void OnCancelDownload()
    {
    }

    public void OnAskPermission()
    {
        NoodlePermissionGranter.GrantPermission(NoodlePermissionGranter.NoodleAndroidPermission.ReadExternalStorage);
    }
}
