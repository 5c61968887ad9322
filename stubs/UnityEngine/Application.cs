// Part of the Unity engine stand-in: Application, Time, Debug, Input, Screen and the other statics.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Application.platform always gives Android here, and isEditor always gives false, where Unity
    /// reports the real platform.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public static class Application
    {
        static string persistentDataPathField = Path.Combine(Path.GetTempPath(), "unity-persistent");
        internal static string loadedLevelNameField = "";

        // The start program or a test sets this folder.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistentDataPathField); return persistentDataPathField; }
            // Unity's persistentDataPath is read-only; here it can be set, and setting it also
            // empties PlayerPrefs.
            set { persistentDataPathField = value; PlayerPrefs.Clear(); }
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// This and systemLanguage can be set here; Unity's are read-only and come from the device.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static bool genuineCheckAvailable { get { return true; } }
        // The genuine check stays in force: this copy never counts as genuine.
        public static bool genuine { get { return false; } }
        public static string loadedLevelName { get { return loadedLevelNameField; } }

        // The named scene is loaded at the end of the frame (see PlayerLoop.SceneLoader).
        public static void LoadLevel(string name) { PlayerLoop.pendingLevel = name; }

        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>
        /// Only records and logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        static float timeField, deltaField;
        static int frameField;

        public static float time { get { return timeField; } }
        public static float deltaTime { get { return deltaField; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        internal static int frameCount { get { return frameField; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            // The first frame takes no time: what came before it is start-up, not play.
            deltaField = frameField == 0 ? 0f : (float)(now - lastFrame) * timeScale;
            lastFrame = now;
            timeField += deltaField;
            frameField++;
        }

        internal static void Reset()
        {
            lastFrame = clock.Elapsed.TotalSeconds;
            timeField = 0f;
            deltaField = 0f;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        /// <summary>
        /// Logs only the type, message and first stack line, where Unity logs the full exception.
        /// </summary>
        public static void LogException(Exception exception) { Write("Exception: ", exception?.GetType().Name + ": " + exception?.Message + " " + exception?.StackTrace?.Split('\n')[0].Trim()); }

        static void Write(string prefix, object message)
        {
            string text = (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " | ");
            Console.Out.WriteLine(prefix + text);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable, with fixed defaults; Unity's width and height are read-only and give the real
        /// screen size.
        /// </summary>
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed and settable here; Unity's is read-only and comes from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef0123456789abcdef";
    }

    public static class Handheld
    {
        // Not Unity API: the movies handed to the player, with how each may be ended.
        public static readonly List<KeyValuePair<string, FullScreenMovieControlMode>> Played = new List<KeyValuePair<string, FullScreenMovieControlMode>>();

        /// <summary>
        /// Only logs the path, records the movie in Played and returns true; Unity plays it
        /// full-screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Debug.Log("PlayFullScreenMovie " + path);
            Played.Add(new KeyValuePair<string, FullScreenMovieControlMode>(path, controlMode));
            return true;
        }
    }

    public enum KeyCode
    {
        None = 0, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }

        // Not Unity API: the start program or a test sets input for the next frame only.
        public static void SetKeyDown(KeyCode key) { keysDown.Add(key); }
        public static void SetKeyUp(KeyCode key) { keysUp.Add(key); }
        public static void SetMouseButtonDown(int button) { mouseDown.Add(button); }
        public static void SetMouseButtonUp(int button) { mouseUp.Add(button); }

        internal static void ClearFrame() { keysDown.Clear(); keysUp.Clear(); mouseDown.Clear(); mouseUp.Clear(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
