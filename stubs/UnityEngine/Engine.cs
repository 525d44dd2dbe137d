// Part of the stand-in for Unity's engine: the frame loop that the host and the tests drive.
// Engine is the stand-in's own driver, not a Unity API: Step runs one frame the way Unity's player loop would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 1f / 60f;

        /// <summary>Set by Application.Quit; the host stops when it sees it (and calls Exit).</summary>
        public static bool IsQuit { get; internal set; }

        /// <summary>While true, new game objects are assets (prefabs): not in the scene, never awoken or updated.</summary>
        internal static bool LoadingAssets;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pending = new List<Object>();
        static double fixedAccumulator;

        /// <summary>The objects in the scene (no prefabs), for the host's look.</summary>
        public static GameObject[] GetObjects()
        {
            return objects.FindAll(o => o != null).ToArray();
        }

        /// <summary>One frame: a short wait for open WWW requests, messages from the Java side, fixed steps (FixedUpdate, physics), Start, Update, coroutines, animation clocks, LateUpdate, destroys.</summary>
        public static void Step()
        {
            Time.frameCount++;
            double dt = FrameSeconds * Time.timeScale;
            Time.timeD += dt;
            Time.realD += FrameSeconds;
            WWW.AwaitOpen();
            AndroidJNI.DeliverMessages();
            RunStarts();
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Send(f => f.FixedUpdate);
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.inFixedStep = false; }
            }
            RunStarts();
            Send(f => f.Update);
            Scheduler.Run();
            int n = components.Count;
            for (int i = 0; i < n; i++) if (!components[i].destroyed) components[i].Tick((float)dt);
            Send(f => f.LateUpdate);
            DestroyPending();
            Input.EndFrame();
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        /// <summary>Steps until this much game time has passed (frame time when timeScale is 0).</summary>
        public static void Run(float seconds)
        {
            double start = Time.timeD, realStart = Time.realD;
            while ((Time.timeScale > 0 ? Time.timeD - start : Time.realD - realStart) < seconds - 1e-6) Step();
        }

        /// <summary>Destroys every object at once (OnDestroy runs) and clears all state: clock, contacts, input, screen, loaded assets, quit flag, and restarts Random from its fixed seed.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 10 && objects.Exists(g => !g.destroyed); pass++)
            {
                foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parentT == null) Lifecycle.DestroyNow(g);
                foreach (var g in objects.ToArray()) if (!g.destroyed) Lifecycle.DestroyNow(g);
            }
            objects.Clear();
            components.Clear();
            pending.Clear();
            Scheduler.all.Clear();
            AndroidJNI.Reset();
            fixedAccumulator = 0;
            LoadingAssets = false;
            IsQuit = false;
            Object.nextId = 0;
            Time.Reset();
            Physics.Reset();
            Input.Reset();
            Screen.Reset();
            Resources.Reset();
            Random.Reset();
        }

        /// <summary>Raises OnApplicationPause(paused) on every live script that has it.</summary>
        public static void SetPause(bool paused) { SendToLive(f => f.OnApplicationPause, paused); }

        /// <summary>Raises OnApplicationQuit on every live script that has it, as the player does when the program ends.</summary>
        public static void Exit() { SendToLive(f => f.OnApplicationQuit, null); }

        /// <summary>Calls one message on every awoken script, enabled or not, whose object may be inactive.</summary>
        static void SendToLive(Func<Messages.ForType, Messages.Method> pick, object arg)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && b.awoken)
                    Messages.Call(b, pick(Messages.Of(b)), arg);
        }

        static void RunStarts()
        {
            int n = components.Count;
            for (int i = 0; i < n; i++)
            {
                if (!(components[i] is MonoBehaviour b) || b.started || !b.awoken || b.destroyed || !b.enabled || !b.go.activeInHierarchy) continue;
                b.started = true;
                if (Messages.Call(b, Messages.Of(b).Start) is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
            }
        }

        /// <summary>Calls one frame message on every started, enabled script whose object is active.</summary>
        static void Send(Func<Messages.ForType, Messages.Method> pick)
        {
            int n = components.Count;
            for (int i = 0; i < n; i++)
            {
                if (!(components[i] is MonoBehaviour b) || !b.started || b.destroyed || !b.enabled) continue;
                var m = pick(Messages.Of(b));
                if (m != null && b.go.activeInHierarchy) Messages.Call(b, m);
            }
        }

        static void DestroyPending()
        {
            while (pending.Count > 0)
            {
                var now = pending.ToArray();
                pending.Clear();
                foreach (var o in now) Lifecycle.DestroyNow(o);
            }
        }
    }
}
