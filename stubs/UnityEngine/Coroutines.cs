// Part of the stand-in for Unity's engine: yield instructions and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines: Start advances a routine at once to its first yield, and Run, the per-frame
    /// pass, resumes each routine whose wait is over and stops any whose owner is destroyed or
    /// inactive. A routine that finishes resumes the routines waiting on it.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation() { }
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, unlike Unity, which also reports values in
        /// between while the operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    /// <summary>A running routine; yielding it waits until it ends. One that is stopped never ends (as in Unity).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool finished, stopped;
        internal int waitFrame;            // resume no earlier than the frame after this one
        internal double waitUntil;         // scaled game time (WaitForSeconds)
        internal object waitOn;            // Coroutine, AsyncOperation or WWW
        internal List<Coroutine> waiters;  // resumed as soon as this one finishes
        internal Coroutine() { }
    }

    static class Scheduler
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            (owner.running ??= new List<Coroutine>()).Add(c);
            all.Add(c);
            Resume(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine which)
        {
            if (owner.running == null) return;
            foreach (var c in owner.running.ToArray())
                if ((routine == null && which == null) || c.routine == routine || c == which) c.stopped = true;
            owner.running.RemoveAll(c => c.stopped);
        }

        static void Resume(Coroutine c)
        {
            c.waitOn = null;
            try
            {
                if (!c.routine.MoveNext()) { Finish(c); return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.stopped = true;
                return;
            }
            if (c.stopped) return;
            object y = c.routine.Current;
            c.waitFrame = Time.frameCount;
            c.waitUntil = 0;
            if (y is WaitForSeconds w) c.waitUntil = Time.timeD + w.seconds;
            else if (y is IEnumerator nested && !c.owner.destroyed && c.owner.go.activeInHierarchy) c.waitOn = Start(c.owner, nested);
            else if (y is Coroutine || y is AsyncOperation || y is WWW) c.waitOn = y;
            // An unfinished coroutine resumes this one as it ends; a stopped one never ends.
            if (c.waitOn is Coroutine other && !other.finished && !other.stopped) (other.waiters ??= new List<Coroutine>()).Add(c);
        }

        static void Finish(Coroutine c)
        {
            c.finished = true;
            c.owner.running?.Remove(c);
            if (c.waiters == null) return;
            foreach (var w in c.waiters) if (!w.stopped && !w.finished) Resume(w);
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.waitFrame) return false;
            switch (c.waitOn)
            {
                case Coroutine other: return other.finished;   // normally resumed by Finish already
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                default: return Time.timeD >= c.waitUntil - 1e-6;
            }
        }

        /// <summary>The per-frame pass after Update.</summary>
        internal static void Run()
        {
            int n = all.Count;
            for (int i = 0; i < n; i++)
            {
                var c = all[i];
                if (c.stopped || c.finished) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.stopped = true; continue; }
                if (c.waitOn is Coroutine other && !other.finished) continue;
                if (Ready(c)) Resume(c);
            }
            all.RemoveAll(c => c.stopped || c.finished);
        }
    }
}
