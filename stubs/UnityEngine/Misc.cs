// Stand-in of the Unity engine: WWW over local files, Handheld, AndroidJavaObject (no Java here) and Color32.
using System;
using System.IO;

namespace UnityEngine {
    /// A request for a local file (a file:// URI or a path): done at the first check, error null when the file opens.
    public class WWW : CustomYieldInstruction, IDisposable {
        readonly string path;
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public byte[] bytes { get { return error == null ? File.ReadAllBytes(path) : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url) {
            path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring("file://".Length)) : url;
            try { File.OpenRead(path).Dispose(); } catch (Exception) { error = "Couldn't open file " + path; }
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public void Dispose() { }
    }

    public static class Handheld {
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }

    /// There is no Java machine: calls are logged and answer nothing.
    public class AndroidJavaObject : IDisposable {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject " + className + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJavaObject " + className + "." + methodName); }
        public void Dispose() { }
    }

    public struct Color32 {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color32(Color c) {
            return new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f),
                (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255f));
        }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }
}
