// Part of the stand-in for Unity's engine: the application, the screen and the log.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>The folder named by the environment variable PERSISTENT_DATA_PATH, else ./SaveData; created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "SaveData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static void Quit() { Engine.IsQuit = true; }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    /// <summary>The screen size in pixels; the host or a test may set it.</summary>
    public static class Screen
    {
        const int DefaultWidth = 480, DefaultHeight = 800;
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        internal static void Reset() { width = DefaultWidth; height = DefaultHeight; }
    }

    /// <summary>Writes to standard error, so standard output stays the host's.</summary>
    public static class Debug
    {
        /// <summary>A development build when the environment variable DEVELOPMENT_BUILD is "1", else a release.</summary>
        public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("DEVELOPMENT_BUILD") == "1"; } }
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }
}
