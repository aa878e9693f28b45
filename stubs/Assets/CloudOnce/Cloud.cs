// Stand-in of CloudOnce (add-on): Cloud, a sign-in service that never signs in (every sign-in ends in OnSignInFailed).
using System;
using UnityEngine;

namespace CloudOnce {
    public static class Cloud {
        public class Overlay {
            readonly string what;
            public Overlay(string what) { this.what = what; }
            public void ShowOverlay() { Debug.Log("CloudOnce: no " + what + " overlay, the player is not signed in"); }
        }

        public static event Action OnInitializeComplete;
        public static event Action OnSignInFailed;

        public static readonly Overlay Achievements = new Overlay("achievements");
        public static readonly Overlay Leaderboards = new Overlay("leaderboards");

        public static bool IsSignedIn { get { return false; } }

        /// <summary>
        /// cloudSaveEnabled is ignored in this stub, while CloudOnce uses it to switch cloud saving
        /// on or off.
        /// </summary>
        public static void Initialize(bool cloudSaveEnabled = true, bool autoSignIn = true, bool autoCloudLoad = true) {
            Debug.Log("CloudOnce: initialized");
            if (OnInitializeComplete != null) OnInitializeComplete();
            if (autoSignIn) SignIn(autoCloudLoad);
        }

        public static void SignIn(bool autoCloudLoad = true) {
            Debug.Log("CloudOnce: sign-in failed, there is no sign-in service here");
            if (OnSignInFailed != null) OnSignInFailed();
        }

        public static void SignOut() { Debug.Log("CloudOnce: signed out"); }
    }
}
