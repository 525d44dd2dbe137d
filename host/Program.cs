using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays Unity's part and no more: loads the boot objects as the first scene would, runs frames at
/// the engine's fixed step and feeds the input that the commands give, one a line:
/// wait SECONDS, tap PATH, touch X Y, drag X1 Y1 X2 Y2 SECONDS, pinch X Y FROM TO SECONDS, back, home, return,
/// look, quit.
/// </summary>
public static class Program {
    private const float TAP_SECONDS = 0.1f;

    public static int Main(string[] iArguments) {
        StartServer();
        Boot();
        Play(Console.In);
        GameServer.Stop();
        return 0;
    }

    /// <summary>
    /// Runs the commands until `quit`, the game's own quit or the end of the input; the program ends
    /// then, so the game is told (OnApplicationQuit).
    /// </summary>
    public static void Play(TextReader iInput) {
        string aLine;
        while (!Engine.IsQuit && (aLine = iInput.ReadLine()) != null) {
            string[] aWords = aLine.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (aWords.Length == 0 || aWords[0].StartsWith("#")) {
                continue;
            }
            try {
                if (!Execute(aWords)) {
                    break;
                }
            } catch (Exception aException) when (aException is FormatException || aException is IndexOutOfRangeException) {
                Console.WriteLine("? " + aLine.Trim());
            }
        }
        if (Engine.IsQuit) {
            Console.WriteLine("quit by the game");
        }
        Engine.Exit();
    }

    /// <summary>
    /// The game server stand-in on this machine; the fixed hosts the code names are pointed at it
    /// unless WWW_HOST_MAP already says where they go.
    /// </summary>
    public static void StartServer() {
        GameServer.Start(GameServer.GetPort(new string[0]));
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(WWW.HOST_MAP_SETTING))) {
            Environment.SetEnvironmentVariable(WWW.HOST_MAP_SETTING, GameServer.HostMap);
        }
    }

    /// <summary>
    /// The phone's side first (the activity that Native calls), then the boot objects: the object
    /// that carries GameInitializer, as the first scene holds it.
    /// </summary>
    public static void Boot() {
        Activity.Register();
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot"));
    }

    private static bool Execute(string[] iWords) {
        switch (iWords[0]) {
        case "wait":
            Wait(Number(iWords[1]));
            break;
        case "tap":
            Tap(iWords[1]);
            break;
        case "touch":
            Drag(Number(iWords[1]), Number(iWords[2]), Number(iWords[1]), Number(iWords[2]), TAP_SECONDS);
            break;
        case "drag":
            Drag(Number(iWords[1]), Number(iWords[2]), Number(iWords[3]), Number(iWords[4]), Number(iWords[5]));
            break;
        case "pinch":
            Pinch(Number(iWords[1]), Number(iWords[2]), Number(iWords[3]), Number(iWords[4]), Number(iWords[5]));
            break;
        case "back":
            Back();
            break;
        case "look":
            Console.Write(Look());
            break;
        case "home":
            // The phone's home key: the game is told it leaves the foreground; return brings it back.
            Engine.SetPause(true);
            break;
        case "return":
            Engine.SetPause(false);
            Engine.Step();
            break;
        case "quit":
            return false;
        default:
            Console.WriteLine("? " + string.Join(" ", iWords));
            break;
        }
        return true;
    }

    public static void Wait(float iSeconds) {
        for (float aSeconds = 0.0f; aSeconds < iSeconds && !Engine.IsQuit; aSeconds += Engine.FrameSeconds) {
            Engine.Step();
        }
    }

    /// <summary>
    /// Presses the button at the path under the UI root, as a finger on it would, then lets a frame
    /// pass.
    /// </summary>
    public static bool Tap(string iPath) {
        bool aIsPressed = false;
        try {
            aIsPressed = ST_Singleton<ST_UIManager>.GetInstance().Press(iPath);
        } catch (Exception aException) {
            // Unity logs an exception in an input handler and goes on with the frame.
            Debug.LogException(aException);
        }
        if (!aIsPressed) {
            Console.WriteLine("tap " + iPath + ": nothing answered");
        }
        Engine.Step();
        return aIsPressed;
    }

    /// <summary>
    /// One finger from the first point to the second over the given time: it begins, moves each
    /// frame and ends.
    /// </summary>
    public static void Drag(float iX1, float iY1, float iX2, float iY2, float iSeconds) {
        Fingers(new[] { new Vector2(iX1, iY1) }, new[] { new Vector2(iX2, iY2) }, iSeconds);
    }

    /// <summary>
    /// Two fingers side by side about the point, their distance going from the first to the
    /// second over the given time.
    /// </summary>
    public static void Pinch(float iX, float iY, float iFrom, float iTo, float iSeconds) {
        Fingers(new[] { new Vector2(iX - iFrom * 0.5f, iY), new Vector2(iX + iFrom * 0.5f, iY) },
            new[] { new Vector2(iX - iTo * 0.5f, iY), new Vector2(iX + iTo * 0.5f, iY) }, iSeconds);
    }

    /// <summary>
    /// Each finger from its first point to its second over the given time: they begin, move each
    /// frame and end together.
    /// </summary>
    private static void Fingers(Vector2[] iFrom, Vector2[] iTo, float iSeconds) {
        int aFrames = Math.Max(1, (int)Math.Ceiling(iSeconds / Engine.FrameSeconds));
        Vector2[] aLast = (Vector2[])iFrom.Clone();
        for (int i = 0; i <= aFrames + 1 && !Engine.IsQuit; ++i) {
            Input.Touches.Clear();
            for (int aFinger = 0; aFinger < iFrom.Length; ++aFinger) {
                Vector2 aPosition = Vector2.Lerp(iFrom[aFinger], iTo[aFinger], Mathf.Min((float)i / aFrames, 1.0f));
                Touch aTouch = new Touch();
                aTouch.fingerId = aFinger;
                aTouch.position = aPosition;
                aTouch.deltaPosition = aPosition - aLast[aFinger];
                aTouch.deltaTime = Engine.FrameSeconds;
                aTouch.tapCount = 1;
                aTouch.phase = (i == 0) ? TouchPhase.Began : (i > aFrames) ? TouchPhase.Ended : TouchPhase.Moved;
                Input.Touches.Add(aTouch);
                aLast[aFinger] = aPosition;
            }
            Engine.Step();
        }
        Input.Touches.Clear();
        Engine.Step();
    }

    public static void Back() {
        Input.Keys.Add(KeyCode.Escape);
        Engine.Step();
        Input.Keys.Remove(KeyCode.Escape);
        Engine.Step();
    }

    /// <summary>
    /// What the screen would show: the scene, each booted menu with its active texts and buttons
    /// (a switched-off button marked "(off)") and the current page of its paging lists, the other
    /// UI under the UI root (guides, productions, the debug button) with its screen position and
    /// texts, and the colliders in view with their screen positions.
    /// </summary>
    public static string Look() {
        StringBuilder aText = new StringBuilder();
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
        Transform aSceneRoot = (aSceneManager != null) ? aSceneManager.GetSceneRoot() : null;
        aText.AppendLine("scene " + ((aSceneRoot != null) ? aSceneRoot.name : "none")
            + ((aSceneManager != null && aSceneManager.IsChangeScene()) ? " (changing)" : ""));
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
        if (aUIManager != null) {
            foreach (Transform aChild in aUIManager.transform) {
                STEZ_Menu aMenu = aChild.GetComponent<STEZ_Menu>();
                if (aMenu == null && aChild.gameObject.activeInHierarchy && aChild.GetComponent<Camera>() == null) {
                    // Other UI on the screen (guides, productions, the debug button), where it is.
                    Vector3 aUIPoint = aUIManager.GetCamera().WorldToScreenPoint(aChild.position);
                    List<string> aLabels = new List<string>();
                    foreach (SpriteText aLabel in aChild.GetComponentsInChildren<SpriteText>()) {
                        if (!string.IsNullOrEmpty(aLabel.Text)) {
                            aLabels.Add(aLabel.Text.Replace("\n", " / "));
                        }
                    }
                    aText.AppendLine(string.Format(CultureInfo.InvariantCulture, "ui {0} at {1:0} {2:0}", aChild.name, aUIPoint.x, aUIPoint.y)
                        + ((aLabels.Count > 0) ? ": " + string.Join(" / ", aLabels) : ""));
                }
                if (aMenu == null || !aMenu.IsBoot() || !aChild.gameObject.activeInHierarchy) {
                    continue;
                }
                aText.AppendLine("menu " + aMenu.name);
                foreach (SpriteText aLabel in aChild.GetComponentsInChildren<SpriteText>()) {
                    Renderer aRenderer = aLabel.renderer;
                    if (!string.IsNullOrEmpty(aLabel.Text) && (aRenderer == null || aRenderer.enabled)) {
                        aText.AppendLine("  text " + PathOf(aLabel.transform, aUIManager.transform) + ": " + aLabel.Text.Replace("\n", " / "));
                    }
                }
                foreach (TextMesh aMesh in aChild.GetComponentsInChildren<TextMesh>()) {
                    if (!string.IsNullOrEmpty(aMesh.text)) {
                        aText.AppendLine("  text " + PathOf(aMesh.transform, aUIManager.transform) + ": " + aMesh.text.Replace("\n", " / "));
                    }
                }
                foreach (STEZ_ButtonAction aButton in aChild.GetComponentsInChildren<STEZ_ButtonAction>()) {
                    // A button switched off (its STEZ_Button's collider disabled) takes no press.
                    Collider aCollider = aButton.GetComponent<STEZ_Button>() != null ? aButton.GetComponent<Collider>() : null;
                    aText.AppendLine("  button " + PathOf(aButton.transform, aUIManager.transform) + ((aCollider != null && !aCollider.enabled) ? " (off)" : ""));
                }
                foreach (STEZ_PagingList aList in aChild.GetComponentsInChildren<STEZ_PagingList>()) {
                    aText.AppendLine("  list " + PathOf(aList.transform, aUIManager.transform) + ": page " + (aList.GetCurrentPage() + 1) + " of " + aList.GetItemCount());
                }
            }
        }
        Camera aCamera = Camera.main;
        if (aCamera != null) {
            foreach (GameObject aObject in Engine.GetObjects()) {
                Collider aCollider = aObject.GetComponent<Collider>();
                if (aCollider == null || !aCollider.enabled || !aObject.activeInHierarchy || aObject.layer == 0 || aObject.layer == ST_UIManager.LAYER) {
                    continue;
                }
                Vector3 aPoint = aCamera.WorldToScreenPoint(aObject.transform.position);
                if (aPoint.z > 0.0f && aPoint.x >= 0.0f && aPoint.x <= Screen.width && aPoint.y >= 0.0f && aPoint.y <= Screen.height) {
                    aText.AppendLine(string.Format(CultureInfo.InvariantCulture, "collider {0} at {1:0} {2:0}", aObject.name, aPoint.x, aPoint.y));
                }
            }
        }
        return aText.ToString();
    }

    private static string PathOf(Transform iObject, Transform iRoot) {
        List<string> aNames = new List<string>();
        for (Transform aPart = iObject; aPart != null && aPart != iRoot; aPart = aPart.parent) {
            aNames.Insert(0, aPart.name);
        }
        return string.Join("/", aNames);
    }

    private static float Number(string iText) {
        return float.Parse(iText, CultureInfo.InvariantCulture);
    }
}
