// Stand-in of NoodlePermissionGranter (add-on): Android permission requests; with no prompt on this machine, every request is granted.
using System;
using UnityEngine;

public static class NoodlePermissionGranter {
    public enum NoodleAndroidPermission { ReadExternalStorage, WriteExternalStorage }

    public static Action<bool> PermissionRequestCallback;

    public static void GrantPermission(NoodleAndroidPermission permission) {
        Debug.Log("NoodlePermissionGranter: " + permission + " granted");
        if (PermissionRequestCallback != null) PermissionRequestCallback(true);
    }
}
