// Stand-in for UnityEngine's Animation, AnimationState, AnimationClip, AudioSource and AudioClip: no pictures or
// sound, only names, lengths and time that advances while playing. A clip the scene did not give is a blank 1 s clip.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time;
        public float speed = 1f;
        public bool enabled;
        public float weight = 1f;
        public WrapMode wrapMode;
        public float length => clip.length;
        public float normalizedTime { get => length == 0 ? 0 : time / length; set => time = value * length; }
    }

    public class Animation : Behaviour
    {
        /// <summary>The clips the scene gives this animation; the first is the default clip.</summary>
        public List<AnimationClip> clips = new List<AnimationClip>();
        public AnimationClip clip;
        public WrapMode wrapMode;
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                // Unity's indexer gives null for a name that has no clip; here any name gets a
                // state, which then counts for isPlaying once played.
                if (!states.TryGetValue(name, out var s))
                {
                    var c = clips.FirstOrDefault(x => x.name == name) ?? new AnimationClip { name = name };
                    states[name] = s = new AnimationState { clip = c, name = name, wrapMode = c.wrapMode };
                }
                return s;
            }
        }

        public void AddClip(AnimationClip c, string newName) { c.name = newName; clips.Add(c); }
        public bool isPlaying => states.Values.Any(s => s.enabled);
        public bool IsPlaying(string name) => states.TryGetValue(name, out var s) && s.enabled;
        /// <summary>Stand-in only: the names of the playing clips.</summary>
        public string Playing => string.Join(",", states.Values.Where(s => s.enabled).Select(s => s.name));

        public bool Play() => clip != null && Play(clip.name);
        /// <summary>
        /// Always reports success, unlike Unity, which returns false when no clip has that name.
        /// </summary>
        public bool Play(string name)
        {
            AnimationState state = this[name];
            foreach (var s in states.Values) if (s != state) s.enabled = false;
            if (!state.enabled && state.speed < 0 && state.time <= 0) state.time = state.length;
            state.enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in states.Values) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { if (states.TryGetValue(name, out var s)) { s.enabled = false; s.time = 0; } }
        public void Sample() { }

        internal void Advance(float dt)
        {
            foreach (var s in states.Values.Where(s => s.enabled))
            {
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                // PingPong wraps back to the start like Loop here, whereas Unity plays it back and
                // forth.
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong) { if (s.length > 0) s.time = Mathf.Repeat(s.time, s.length); }
                else if (s.time > s.length || s.time < 0)
                {
                    if (mode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, s.length);
                    else { s.enabled = false; s.time = 0; }
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake;
        public float time;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;

        public void Play() { playing = clip != null; time = 0; }
        public void Stop() { playing = false; time = 0; }
        public void Pause() { playing = false; }

        void Awake() { if (playOnAwake) Play(); }

        internal void Advance(float dt)
        {
            if (!playing) return;
            time += dt;
            if (time >= clip.length)
            {
                if (loop) time -= clip.length;
                else { playing = false; time = 0; }
            }
        }
    }
}
