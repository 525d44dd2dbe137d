// Part of the stand-in for Unity's engine: touches and keys, as the host feeds them for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Fed by the host (or a test) before Engine.Step; "down" compares with the previous frame.
        public static readonly List<Touch> Touches = new List<Touch>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();

        public static int touchCount { get { return Touches.Count; } }
        public static Touch GetTouch(int index) { return Touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return Keys.Contains(key) && !lastKeys.Contains(key); }

        internal static void EndFrame()
        {
            lastKeys.Clear();
            lastKeys.UnionWith(Keys);
        }

        internal static void Reset()
        {
            Touches.Clear();
            Keys.Clear();
            EndFrame();
        }
    }
}
