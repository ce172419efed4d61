// Engine stand-in (UnityEngine): coroutines and their yield instructions, and MonoBehaviour.Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal bool m_Done;
        internal object m_Wait;        // what the routine yielded last
        internal int m_YieldFrame;     // frame of that yield
        internal double m_ResumeTime;  // for WaitForSeconds
        internal Coroutine() { }
    }

    /// <summary>A level load in progress (LoadLevelAsync).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int m_Steps;
        internal bool m_Activating;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner || owner.m_Dying || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "null") + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            s_All.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); more = false; }
            if (co.m_Done) return;
            if (!more) { Finish(co); return; }
            object y = co.m_Routine.Current;
            co.m_Wait = y;
            co.m_YieldFrame = Time.frameCount;
            if (y is WaitForSeconds w) co.m_ResumeTime = Time.s_Time + w.m_Seconds;
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            // Whoever waits on this coroutine goes on at once, like Unity.
            foreach (var w in s_All.ToArray())
                if (!w.m_Done && ReferenceEquals(w.m_Wait, co) && Alive(w)) Step(w);
        }

        static bool Alive(Coroutine co)
        {
            if (co.m_Done) return false;
            var o = co.m_Owner;
            if (!o || o.m_Dying || !o.gameObject.activeInHierarchy) { co.m_Done = true; return false; }
            return true;
        }

        static bool Ready(Coroutine co)
        {
            object y = co.m_Wait;
            if (y is WaitForFixedUpdate) return false;
            if (co.m_YieldFrame >= Time.frameCount) return false;
            if (y is WaitForSeconds) return Time.s_Time + Engine.Epsilon >= co.m_ResumeTime;
            if (y is AsyncOperation op) return op.isDone;
            if (y is Coroutine other) return other.m_Done;
            // Any other yielded value waits one frame. A yielded IEnumerator is not run as a
            // nested routine here, whereas Unity runs it to its end before resuming.
            return true;
        }

        /// <summary>After Update: resumes what waits for a frame, for time, for a load or for another coroutine.</summary>
        public static void ResumeFrame()
        {
            foreach (var co in s_All.ToArray())
                if (Alive(co) && Ready(co)) Step(co);
        }

        public static void ResumeFixed()
        {
            foreach (var co in s_All.ToArray())
                if (co.m_Wait is WaitForFixedUpdate && Alive(co)) Step(co);
        }

        public static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var co in s_All.ToArray())
                if (!co.m_Done && ReferenceEquals(co.m_Owner, owner) && which(co)) co.m_Done = true;
        }
        public static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }
        public static void Compact() { s_All.RemoveAll(c => c.m_Done); }
        public static void Reset() { foreach (var c in s_All) c.m_Done = true; s_All.Clear(); }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Name;
            public double Time;
            public float Rate;
            public bool Cancelled;
        }
        static readonly List<Entry> s_All = new List<Entry>();

        public static void Add(MonoBehaviour owner, string name, float delay, float rate)
        {
            s_All.Add(new Entry { Owner = owner, Name = name, Time = UnityEngine.Time.s_Time + delay, Rate = rate });
        }

        /// <summary>Calls every invoke that is due (scaled time).</summary>
        public static void Run()
        {
            foreach (var e in s_All.ToArray())
            {
                if (e.Cancelled) continue;
                if (!e.Owner || e.Owner.m_Dying) { e.Cancelled = true; continue; }
                if (e.Time > UnityEngine.Time.s_Time + Engine.Epsilon) continue;
                if (e.Rate > 0f) e.Time += e.Rate; else e.Cancelled = true;
                var m = Messages.Find(e.Owner.GetType(), e.Name);
                if (m == null || m.NoArg == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
                    continue;
                }
                try { m.Invoke(e.Owner, null, false); }
                catch (Exception ex) { Engine.LogException(ex); }
            }
        }

        public static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (var e in s_All)
                if (ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name)) e.Cancelled = true;
        }
        public static void Compact() { s_All.RemoveAll(e => e.Cancelled); }
        public static void Reset() { s_All.Clear(); }
    }
}
