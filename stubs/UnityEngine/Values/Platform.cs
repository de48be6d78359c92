// Stand-in for the Unity engine's device and settings API: Screen, Application, SystemInfo, QualitySettings, Input, Debug, Gizmos and their enums.
using System;

namespace UnityEngine
{
    public struct Touch { }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>
        /// Fixed to Android and settable here, where Unity reports the running platform read-only.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isFocused = true;
        /// <summary>
        /// Only logs the URL, where Unity opens it. CaptureScreenshot likewise only logs instead of
        /// saving a file.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot: " + filename); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always 2048, not the device's figure as in Unity.
        /// </summary>
        public static int graphicsMemorySize { get { return 2048; } }
    }

    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public static class QualitySettings
    {
        public static float lodBias = 1f;
        public static ShadowResolution shadowResolution = ShadowResolution.Medium;
        public static float shadowDistance = 40f;
        public static int masterTextureLimit;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    // No keyboard here: only the key the host releases (EngineHost.ReleaseKey) is reported.
    public static class Input
    {
        internal static KeyCode? released; // the key the host released this frame (EngineHost.ReleaseKey)
        public static bool GetKeyUp(KeyCode key) { return released == key; }
    }

    public enum SystemLanguage { English = 10, Russian = 30 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
