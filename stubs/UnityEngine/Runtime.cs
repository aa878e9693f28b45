// Stand-in of the Unity engine: Time, Debug, Application, Screen and the script attributes.
using System;

namespace UnityEngine {
    public static class Time {
        static float scaledTime, scaledDelta, levelLoad;
        internal static bool inFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float time { get { return inFixed ? fixedTime : scaledTime; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
        public static float timeSinceLevelLoad { get { return scaledTime - levelLoad; } }

        internal static void BeginFrame(float dt) {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            scaledDelta = dt * timeScale;
            scaledTime += scaledDelta;
        }
        internal static void LevelLoaded() { levelLoad = scaledTime; }
        internal static void Reset() {
            scaledTime = scaledDelta = levelLoad = fixedTime = 0f;
            unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0; timeScale = 1f; inFixed = false;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug {
        static void Write(LogType type, object message) {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Notify(text, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { English = 10, Spanish = 34, Unknown = 42 }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Notify(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }
        /// The platform the game believes it runs on; the host may set it (Android by default, as on the phone).
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { return Environment.GetEnvironmentVariable("GAME_DATA") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data"); } }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public struct Resolution {
        public int width, height;
        public override string ToString() { return width + " x " + height; }
    }

    public static class Screen {
        public static int width = 1280, height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}
