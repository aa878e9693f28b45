/*
 * Checks at startup whether OBB data can be reached, then either moves on or shows a permission or
 * error panel. Start subscribes to the permission callback and runs CheckIfObbExists. A granted
 * permission hides the permission panel and runs that check again. The check combines the
 * downloader's expansion and main OBB paths with CanAccessOBB. A static flag records a successful
 * check, so later instances skip the whole sequence.
 */
using UnityEngine;
using System;

public class ObbCheck : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives scene reloads; once it is set, Start returns before subscribing or
    /// checking for the rest of the process.
    /// </summary>
    private static bool sesionCheckedObb = false;

    public UIPlayTween showMessagePermission;
    public UIPlayTween showMessageErrorWithObb;

    [TextArea]
    public string spanishText;
    public UILabel errorLabel;

    /// <summary>
    /// Stays false until the permission callback reports true; when access fails it decides whether
    /// CheckIfObbExists shows the permission panel or the error panel.
    /// </summary>
    private bool permissionGranted;

    private void Start()
    {
        if (sesionCheckedObb)
            return;

        NoodlePermissionGranter.PermissionRequestCallback += OnPermissionGranted;
        // Keeps the screen awake while the player waits for permission or loading.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Only Spanish systems get the replacement text; other languages keep the label's existing
        // text.
        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            errorLabel.text = spanishText;
        }

        Debug.Log("Started...");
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
            Debug.LogError("Permission READ_EXTERNAL_STORAGE not granted, waiting for permission...");
        }
    }

    private void OnDestroy()
    {
        NoodlePermissionGranter.PermissionRequestCallback -= OnPermissionGranted;
    }

    [EditorButton]
    private void CheckIfObbExists()
    {
        // Computed once and reused in the branches below; each call instantiates and destroys a
        // prefab.
        bool canAccess = CanAccessOBB();
        Debug.Log( "Checking if obb exists... Can access:" + canAccess + "; Permission granted: " + permissionGranted);


        var expPath = GooglePlayDownloader.GetExpansionFilePath();

        if (string.IsNullOrEmpty(expPath))
        {
            Debug.Log("ExpPath is null or empty");
            // A missing expansion path counts as a permission problem until permission is granted,
            // and after that as an OBB error.
            if (!permissionGranted)
                showMessagePermission.Play(true);
            else
                showMessageErrorWithObb.Play(true);
        }
        else
        {
            var mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

            if (string.IsNullOrEmpty(mainPath))
            {
                Debug.LogError("Can't find OBB");
                showMessageErrorWithObb.Play(true);
            }
            else
            {
                if (canAccess)
                {
                    Debug.Log("Can access OBB. " + (permissionGranted ? "Restarting scene..." : String.Empty));

                    // Set whenever access succeeds, even without permission; in that case no scene
                    // is loaded here and the current scene stays.
                    sesionCheckedObb = true;
                    if (permissionGranted)
                    {
                        //NOTE: This is to avoid the Localization.OnLocalize event to be triggered while a localized label is on the scene
                        string lang = Localization.language;
                        Localization.language = "Debug";
                        Localization.language = lang;
                        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
                    }

                }
                else
                {
                    Debug.Log("Can't access OBB. Permission granted: " + permissionGranted);
                    if (!permissionGranted)
                        showMessagePermission.Play(true);
                    else
                        showMessageErrorWithObb.Play(true);
                }
            }
        }
    }


    public void OnAskPermission()
    {
        // The answer arrives later through PermissionRequestCallback and is handled by
        // OnPermissionGranted.
        NoodlePermissionGranter.GrantPermission(NoodlePermissionGranter.NoodleAndroidPermission.ReadExternalStorage);
    }

	/// <summary>
	/// A lighter recheck that only tests CanAccessOBB and shows the error panel on failure; it
	/// never hides a panel or loads a scene.
	/// </summary>
	public void CasualCheck() {

		if( !CanAccessOBB() ) {
			showMessageErrorWithObb.Play( true );
		}

	}

    /// <summary>
    /// Returns true only when the prefab loads, instantiates and carries an ObbResource component;
    /// any missing step gives false. The instance is destroyed right after the test.
    /// </summary>
    private bool CanAccessOBB()
    {
        bool canAccess = false;
        var obbResourcePrefab = Resources.Load<GameObject>("Obb Resource Check");
        if (obbResourcePrefab != null)
        {
            var obbResourceGO = Instantiate(obbResourcePrefab);
            if (obbResourceGO != null)
            {
                var obbResource = obbResourceGO.GetComponent<ObbResource>();
                canAccess = obbResource != null;
                Destroy(obbResourceGO);
            }
        }
        return canAccess;
    }
}
