using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ZZScratch {
    [Fact]
    public void Go() {
        if (Environment.GetEnvironmentVariable("SCRATCH") != "1") return;
        Run aRun = new Run();
        aRun.Start();
        foreach (string aLine in File.ReadAllLines("/tmp/scratch/cmds.txt")) {
            string[] w = aLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            switch (w[0]) {
                case "wait": Program.Wait(float.Parse(w[1])); break;
                case "tap": Program.Tap(w[1]); break;
                case "touch": Program.Drag(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[1]), float.Parse(w[2]), 0.1f); break;
                case "drag": Program.Drag(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]), float.Parse(w[5])); break;
                case "look": Console.WriteLine(Program.Look()); break;
                case "state": State(); break;
                case "find": {
                    Camera c = CameraController.GetInstance().GetCamera();
                    var gm = typeof(StrokeController).GetMethod("GetMeteor", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
                    var ms = PuzzleManager.GetInstance().GetMeteorManager().GetMeteors().ToList();
                    var vis = ms.Where(m => gm.Invoke(PuzzleManager.GetInstance().GetStroke(), new object[]{ (Vector2)c.WorldToScreenPoint(m.transform.position) }) == (object)m).ToList();
                    foreach (var a in vis) Console.WriteLine("vis " + a.Color + " " + (Vector2)c.WorldToScreenPoint(a.transform.position) + " " + a.transform.position);
                    foreach (var a in vis) foreach (var b in vis) foreach (var d in vis) {
                        if (a == b || b == d || a == d || a.Color != b.Color || b.Color != d.Color) continue;
                        if ((a.transform.position - b.transform.position).magnitude > 1.6f || (b.transform.position - d.transform.position).magnitude > 1.6f) continue;
                        Vector2 sa = c.WorldToScreenPoint(a.transform.position), sb = c.WorldToScreenPoint(b.transform.position), sd = c.WorldToScreenPoint(d.transform.position);
                        Vector2 dir = (sd - sa) / (sd - sa).magnitude; Vector2 off = sb - sa; float cross = Mathf.Abs(off.x * dir.y - off.y * dir.x);
                        float t = off.x * dir.x + off.y * dir.y;
                        if (cross < 20 && t > 0 && t < (sd - sa).magnitude) Console.WriteLine("line " + a.Color + " " + sa + " " + sb + " " + sd);
                    }
                    break; }
                case "drag2": {
                    Vector2 a = new Vector2(float.Parse(w[1]), float.Parse(w[2])), b = new Vector2(float.Parse(w[3]), float.Parse(w[4]));
                    int n = 30;
                    StrokeController sc = PuzzleManager.GetInstance().GetStroke();
                    var f = typeof(StrokeController).GetField("mFingerID", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
                    var ml = typeof(StrokeController).GetField("mMeteors", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
                    var mc = typeof(StrokeController).GetField("mIsCancel", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
                    for (int i = 0; i <= n + 1; ++i) {
                        Touch t = new Touch(); t.fingerId = 0; t.position = Vector2.Lerp(a, b, Mathf.Min((float)i / n, 1f)); t.phase = i == 0 ? TouchPhase.Began : i > n ? TouchPhase.Ended : TouchPhase.Moved;
                        Input.Touches.Clear(); Input.Touches.Add(t); Engine.Step();
                        Console.WriteLine("frame " + i + " " + t.position + " finger " + f.GetValue(sc) + " count " + ((System.Collections.ICollection)ml.GetValue(sc)).Count + " cancel " + mc.GetValue(sc));
                    }
                    Input.Touches.Clear(); Engine.Step();
                    break; }
                case "begin": {
                    Touch t = new Touch(); t.fingerId = 0; t.position = new Vector2(float.Parse(w[1]), float.Parse(w[2])); t.phase = TouchPhase.Began;
                    Input.Touches.Clear(); Input.Touches.Add(t); Engine.Step();
                    StrokeController sc = PuzzleManager.GetInstance().GetStroke();
                    var f = typeof(StrokeController).GetField("mFingerID", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
                    Console.WriteLine("finger " + f.GetValue(sc) + " playing " + PuzzleManager.GetInstance().IsPlaying() + " touches " + ST_InputManager.GetInstance().GetTouchCount());
                    Input.Touches.Clear(); Engine.Step();
                    break; }
                case "ray": {
                    object m = typeof(StrokeController).GetMethod("GetMeteor", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).Invoke(PuzzleManager.GetInstance().GetStroke(), new object[]{ new Vector2(float.Parse(w[1]), float.Parse(w[2])) });
                    Camera c = CameraController.GetInstance().GetCamera();
                    RaycastHit h; bool b = Physics.Raycast(c.ScreenPointToRay(new Vector2(float.Parse(w[1]), float.Parse(w[2]))), out h, Mathf.Infinity, ~0);
                    Console.WriteLine("ray " + aLine + " -> " + m + " hit " + (b ? h.collider.name + " layer " + h.collider.gameObject.layer : "none") + " cam " + c.name + " " + c.transform.position);
                    break; }
            }
        }
    }

    private static void State() {
        PuzzleManager p = PuzzleManager.GetInstance();
        if (p == null) { Console.WriteLine("no puzzle"); return; }
        Console.WriteLine("playing " + p.IsPlaying() + " stroke enabled " + p.GetStroke().IsEnabled());
        Camera c = CameraController.GetInstance().GetCamera();
        foreach (MeteorController m in p.GetMeteorManager().GetMeteors()) {
            Vector3 s = c.WorldToScreenPoint(m.transform.position);
            Console.WriteLine(m.name + " " + m.Color + " floating " + m.IsFloating() + " at " + s + " world " + m.transform.position);
        }
    }
}
