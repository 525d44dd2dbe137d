// Part of the stand-in for Unity's engine: legacy animation, Animator and particles keep state and move nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
        /// <summary>Seconds; a clip counts as playing this long.</summary>
        public float length { get; internal set; } = 1f;
    }

    public sealed class AnimationState
    {
        internal AnimationClip clipRef;
        internal AnimationState() { }
        public string name { get; set; }
        public AnimationClip clip { get { return clipRef; } }
        public float length { get { return clipRef.length; } }
        public float time { get; set; }
        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float weight { get; set; }
    }

    /// <summary>
    /// A state plays from Play until its time passes the clip's length (or 0 when the speed is negative; never at speed 0),
    /// advanced by the frame clock. A clip name that was never added gets a clip of 1 second (missing art).
    /// </summary>
    public sealed class Animation : Behaviour
    {
        AnimationClip defaultClip;
        bool autoPlay = true;
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; if (value != null) State(value.name, value); } }
        public bool playAutomatically { get { return autoPlay; } set { autoPlay = value; } }
        public bool isPlaying { get { return states.Exists(s => s.enabled); } }
        public AnimationState this[string name] { get { return State(name, null); } }

        public bool IsPlaying(string name) { var s = states.Find(x => x.name == name); return s != null && s.enabled; }
        public bool Play() { return defaultClip != null && Play(defaultClip.name); }
        public bool Play(string animation)
        {
            var state = State(animation, null);
            foreach (var s in states) if (s != state) { s.enabled = false; s.time = 0; }
            if (!state.enabled && state.speed < 0 && state.time <= 0) state.time = state.length;
            state.enabled = true;
            state.weight = 1;
            return true;
        }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
        public void Sample() { }

        AnimationState State(string name, AnimationClip clip)
        {
            var s = states.Find(x => x.name == name);
            if (s == null) states.Add(s = new AnimationState { name = name, clipRef = clip ?? new AnimationClip(name, 1f) });
            return s;
        }

        internal override void OnActivated() { if (autoPlay && defaultClip != null) Play(); }

        internal override void Tick(float deltaTime)
        {
            if (!enabled || !go.activeInHierarchy) return;
            foreach (var s in states)
            {
                if (!s.enabled) continue;
                s.time += deltaTime * s.speed;
                if ((s.speed > 0 && s.time >= s.length) || (s.speed < 0 && s.time <= 0)) { s.enabled = false; s.time = 0; }
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
    }

    /// <summary>Emits nothing: Play leaves it stopped at once, with no particles, so effects end without waiting.</summary>
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get { return false; } }
        public int particleCount { get { return 0; } }
        public void Play() { }
        public void Stop() { }
    }
}
