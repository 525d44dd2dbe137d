// Part of the stand-in for Unity's engine: touches, keys and the mouse, as the host feeds them for each frame.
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
        // Fed by the host (or a test) before Engine.Step; "down"/"up" compare with the previous frame.
        public static readonly List<Touch> Touches = new List<Touch>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static readonly bool[] MouseButtons = new bool[3];
        static readonly HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        static readonly bool[] lastMouse = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return Touches.Count; } }
        public static Touch GetTouch(int index) { return Touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return Keys.Contains(key) && !lastKeys.Contains(key); }

        internal static void EndFrame()
        {
            lastKeys.Clear();
            lastKeys.UnionWith(Keys);
            MouseButtons.CopyTo(lastMouse, 0);
        }

        internal static void Reset()
        {
            Touches.Clear();
            Keys.Clear();
            System.Array.Clear(MouseButtons, 0, 3);
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
