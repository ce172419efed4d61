// Engine stand-in (UnityEngine): legacy Animation (clip states with time) and a small Animator state machine the host configures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        /// <summary>Seconds; the host sets it.</summary>
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal bool m_Playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float speed { get; set; } = 1f;
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }

        /// <summary>Advances a playing state; past either end it stops and rewinds (Loop wraps, ClampForever holds).</summary>
        internal void Advance(float dt)
        {
            if (!m_Playing) return;
            time += dt * speed;
            float len = length;
            if (time <= len && time >= 0f) return;
            WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
            // PingPong falls through to the stop branch below, so a PingPong state stops and
            // rewinds at either end, unlike Unity, where it runs back and forth between the two
            // ends.
            if (mode == WrapMode.Loop && len > 0f) time = Mathf.Repeat(time, len);
            else if (mode == WrapMode.ClampForever) time = Mathf.Clamp(time, 0f, len);
            else { m_Playing = false; time = 0f; }
        }

        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
    }

    public sealed class Animation : Behaviour, IEnumerable, IFrameAdvance
    {
        List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] { get { return m_States.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            var old = this[newName];
            if (old != null) m_States.Remove(old);
            m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = wrapMode });
        }

        public bool isPlaying { get { return m_States.Any(s => s.m_Playing); } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.m_Playing; }

        /// <summary>Plays the default clip.</summary>
        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            var s = m_States.FirstOrDefault(x => x.clip == clip);
            if (s == null) { AddClip(clip, clip.name); s = this[clip.name]; }
            return Play(s.name, mode);
        }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        /// <summary>Stops the other states and plays this one from its current time.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            var s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var o in m_States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_Playing = false; o.time = 0f; }
            s.m_Playing = true;
            return true;
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop() { foreach (var s in m_States) { s.m_Playing = false; s.time = 0f; } }

        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }

        void IFrameAdvance.Advance(float dt) { foreach (var s in m_States.ToArray()) s.Advance(dt); }

        internal override void OnCloned(Func<object, object> remap)
        {
            m_States = m_States.Select(s => s.Copy()).ToList();
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name, m_Tag;
        internal float m_Length, m_Time;
        /// <summary>True for "Base Layer." + the state's name, or the bare name.</summary>
        public bool IsName(string name) { return m_Name != null && (name == "Base Layer." + m_Name || name == m_Name); }
        public bool IsTag(string tag) { return m_Tag != null && tag == m_Tag; }
    }

    /// <summary>Parameters plus host-configured states. Each frame after Update: a transition in progress
    /// completes; otherwise a state (not the current one) whose enter bool is true is transitioned to; otherwise
    /// the current state's exit bool, or its length running out, leads back to the default (first) state.</summary>
    public sealed class Animator : Behaviour, IFrameAdvance
    {
        sealed class State { public string Name, Tag, Enter, Exit; public float Length; }

        Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        HashSet<string> m_Triggers = new HashSet<string>();
        List<State> m_States = new List<State>();
        State m_Current, m_Next;
        float m_Time;

        public float speed { get; set; } = 1f;

        /// <summary>Host set-up: the first state added is the default one.</summary>
        public void AddState(string name, string tag, float length, string enterBool, string exitBool = null)
        {
            var s = new State { Name = name, Tag = tag, Length = length, Enter = enterBool, Exit = exitBool };
            m_States.Add(s);
            if (m_Current == null) { m_Current = s; m_Time = 0f; }
        }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { return m_Bools.TryGetValue(name, out var b) && b || m_Triggers.Contains(name); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        /// <summary>
        /// layerIndex is ignored here, as in the two calls below, since this stub has a single
        /// layer; Unity answers for the layer whose index is given.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return m_Next != null; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(m_Current, m_Time); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return Info(m_Next, 0f); }
        static AnimatorStateInfo Info(State s, float time)
        {
            return s == null ? default(AnimatorStateInfo) : new AnimatorStateInfo { m_Name = s.Name, m_Tag = s.Tag, m_Length = s.Length, m_Time = time };
        }

        void IFrameAdvance.Advance(float dt)
        {
            // A transition here lasts exactly one frame and the new state starts at time 0,
            // whereas Unity blends the two states over the transition's set duration.
            if (m_Next != null) { m_Current = m_Next; m_Next = null; m_Time = 0f; return; }
            if (m_Current == null) return;
            m_Time += dt * speed;
            foreach (var s in m_States)
            {
                if (s == m_Current || s.Enter == null || !GetBool(s.Enter)) continue;
                m_Next = s;
                m_Triggers.Remove(s.Enter);
                return;
            }
            var home = m_States[0];
            if (m_Current != home && ((m_Current.Exit != null && GetBool(m_Current.Exit)) || (m_Current.Length > 0f && m_Time >= m_Current.Length)))
            {
                if (m_Current.Exit != null) m_Triggers.Remove(m_Current.Exit);
                m_Next = home;
            }
        }

        internal override void OnCloned(Func<object, object> remap)
        {
            m_Bools = new Dictionary<string, bool>(m_Bools);
            m_Floats = new Dictionary<string, float>(m_Floats);
            m_Ints = new Dictionary<string, int>(m_Ints);
            m_Triggers = new HashSet<string>(m_Triggers);
            var map = m_States.ToDictionary(s => s, s => new State { Name = s.Name, Tag = s.Tag, Enter = s.Enter, Exit = s.Exit, Length = s.Length });
            m_States = m_States.Select(s => map[s]).ToList();
            m_Current = m_Current == null ? null : map[m_Current];
            m_Next = m_Next == null ? null : map[m_Next];
        }
    }
}
