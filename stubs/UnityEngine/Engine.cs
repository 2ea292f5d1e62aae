/*
 * Stand-in for the Unity engine's static services: Time, Input and KeyCode, Screen, Application,
 * Debug and Random. Their state is driven by the host (Host.cs): the frame loop sets the times,
 * the host's key and pointer calls set the input, and Debug writes to the host's log.
 */
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_DeltaTime;
        internal static bool s_InFixedStep;

        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This is fixed at 0.02 seconds with no setter, while Unity lets fixedDeltaTime be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get; internal set; }

        public static bool GetKey(KeyCode key) { return Host.s_KeysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Host.s_KeysDown.Contains(key); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// This is a fixed 480, while Unity reports the dpi of the device it runs on.
        /// </summary>
        public static float dpi { get; } = 480f;

        /// <summary>
        /// The fullscreen and preferredRefreshRate arguments are ignored here and only the size is
        /// stored, while Unity applies all of them to the display.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian,
        Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>Where saved data lives: the JUICYBLOCKS_DATA environment variable, else a folder in the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("JUICYBLOCKS_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".juicyblocks");
                }
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This is always true here, while Unity gives false when code runs in the editor outside
        /// play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string version { get; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The device's language: that of the user's culture (LANG), English when it has none.</summary>
        public static SystemLanguage systemLanguage { get; internal set; } = DeviceLanguage();

        internal static SystemLanguage DeviceLanguage()
        {
            SystemLanguage language;
            var culture = System.Globalization.CultureInfo.CurrentUICulture;
            return Enum.TryParse((culture.IsNeutralCulture ? culture : culture.Parent).EnglishName, out language) ? language : SystemLanguage.English;
        }

        public static void OpenURL(string url)
        {
            Host.OpenedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.WriteLog("", message); }
        public static void LogWarning(object message) { Host.WriteLog("Warning: ", message); }
        public static void LogError(object message) { Host.WriteLog("Error: ", message); }
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 0, so every run gives the same sequence until InitState is
        /// called, while Unity starts from a seed that differs between runs.
        /// </summary>
        static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed) { s_Random = new System.Random(seed); }
        public static float value { get { return (float)s_Random.NextDouble(); } }
        public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max > min ? s_Random.Next(min, max) : min; }
    }

    /// <summary>Editor drawing; nothing is drawn in play.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
