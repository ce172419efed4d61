// Engine stand-in (UnityEngine): the object registry, component life cycle (Awake/OnEnable/Start/OnDisable/OnDestroy) and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();       // live GameObjects, creation order
        internal static readonly List<Component> s_Components = new List<Component>();      // live components, creation order
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly HashSet<Object> s_Assets = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static List<Component> s_PendingAwake = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static int s_NextOrder;
        static double s_FixedAccumulator;
        internal static bool s_Building;
        internal const double Epsilon = 1e-4;

        // ---- registry ----
        internal static void RegisterGameObject(GameObject go)
        {
            go.m_Order = ++s_NextOrder;
            go.m_FromBuild = s_Building;
            s_Objects.Add(go);
        }
        internal static void RegisterAsset(Object o) { s_Assets.Add(o); }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            c.m_Order = ++s_NextOrder;
            go.m_Components.Add(c);
            if (c is Transform t) go.m_Transform = t;
            s_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> LiveSceneObjects()
        {
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && !go.m_IsPrefab) yield return go;
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
                foreach (var go in LiveSceneObjects()) if (go.activeInHierarchy) yield return go;
            if (type == typeof(GameObject)) yield break;
            foreach (var c in s_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && !c.m_GameObject.m_IsPrefab && c.m_GameObject.activeInHierarchy) yield return c;
            foreach (var a in s_Assets.ToArray())
                if (!a.m_Destroyed && type.IsInstanceOfType(a)) yield return a;
        }

        /// <summary>The object and its descendants, parents first.</summary>
        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.m_GameObject); foreach (var c in t.m_Children.ToArray()) Walk(c); }
            if (root != null && root.m_Transform != null) Walk(root.m_Transform);
            return list;
        }
        internal static List<GameObject> ActiveSubtree(GameObject root)
        {
            return root == null ? new List<GameObject>() : Subtree(root).Where(g => g.activeInHierarchy).ToList();
        }

        // ---- component life cycle ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || go.m_Destroyed) { Debug.LogError("AddComponent on a destroyed GameObject."); return null; }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAbstract && go.GetComponent(rt) == null) AddComponent(go, rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (go.m_IsPrefab) return c;
            if (s_Building) { c.m_Pending = true; s_PendingAwake.Add(c); }
            else if (go.activeInHierarchy) ActivateComponent(c);
            return c;
        }

        /// <summary>Awake once, then OnEnable when the component is on (queues Start).</summary>
        internal static void ActivateComponent(Component c)
        {
            if (c.m_Destroyed || c.m_Dying || c.m_Pending || c.m_GameObject.m_IsPrefab) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Send(c, "Awake");
                if (c.m_Destroyed || c.m_Dying || !c.m_GameObject.activeInHierarchy) return;
            }
            if (c.IsOn && !c.m_EnabledCalled)
            {
                c.m_EnabledCalled = true;
                c.OnEngineEnable();
                Messages.Send(c, "OnEnable");
                if (c is MonoBehaviour mb && !mb.m_Started) s_StartQueue.Add(mb);
            }
        }

        internal static void DeactivateComponent(Component c)
        {
            if (!c.m_EnabledCalled) return;
            c.m_EnabledCalled = false;
            Messages.Send(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || !b.m_Awoken || b.m_Pending || b.m_GameObject.m_IsPrefab || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) ActivateComponent(b); else DeactivateComponent(b);
        }

        /// <summary>Sends OnDisable (and stops coroutines) for objects that left the active hierarchy, and
        /// Awake/OnEnable/OnBecameVisible for those that entered it.</summary>
        internal static void ApplyActivityChange(List<GameObject> before, List<GameObject> after)
        {
            var now = new HashSet<GameObject>(after, ReferenceEqualityComparer.Instance);
            var was = new HashSet<GameObject>(before, ReferenceEqualityComparer.Instance);
            foreach (var go in before)
            {
                if (now.Contains(go) || go.m_Destroyed) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    DeactivateComponent(c);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
            foreach (var go in after)
            {
                if (was.Contains(go)) continue;
                ActivateObject(go);
            }
        }

        internal static void ActivateObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsPrefab) return;
            foreach (var c in go.m_Components.ToArray())
                if (go.activeInHierarchy) ActivateComponent(c);
            SendBecameVisible(go);
        }

        /// <summary>
        /// Here OnBecameVisible goes to any newly active object whose Renderer is enabled, with no
        /// camera check, while Unity sends it only when some camera comes to see the renderer.
        /// </summary>
        static void SendBecameVisible(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsPrefab || !go.activeInHierarchy) return;
            var r = go.GetComponent<Renderer>();
            if (r != null && r.enabled) Messages.SendToObject(go, "OnBecameVisible", null, false);
        }

        internal static void AddPending(Component c) { c.m_Pending = true; s_PendingAwake.Add(c); }

        /// <summary>After a scene builder returns: Awake/OnEnable for what it made, in creation order.</summary>
        internal static void RunPendingAwakes()
        {
            while (s_PendingAwake.Count > 0)
            {
                var list = s_PendingAwake.OrderBy(c => c.m_Order).ToList();
                s_PendingAwake = new List<Component>();
                foreach (var c in list) c.m_Pending = false;
                foreach (var c in list)
                    if (!c.m_Destroyed && !c.m_GameObject.m_IsPrefab && c.m_GameObject.activeInHierarchy) ActivateComponent(c);
                foreach (var go in list.Select(c => c.m_GameObject).Distinct().ToList()) SendBecameVisible(go);
            }
        }

        internal static void MakePrefab(GameObject root)
        {
            foreach (var go in Subtree(root))
            {
                go.m_IsPrefab = true;
                foreach (var c in go.m_Components)
                {
                    if (c.m_Pending) { c.m_Pending = false; s_PendingAwake.Remove(c); }
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                }
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, t)));
        }

        internal static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_DestroyQueue.Where(e => e.Value <= Time.s_Time + Epsilon).ToList();
                if (due.Count == 0) return;
                s_DestroyQueue.RemoveAll(e => e.Value <= Time.s_Time + Epsilon);
                foreach (var e in due) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj || obj.m_Dying) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else { obj.m_Destroyed = true; s_Assets.Remove(obj); }
        }

        static void DestroyGameObject(GameObject root)
        {
            var tree = Subtree(root);
            foreach (var go in tree) go.m_Dying = true;
            foreach (var go in tree)
                foreach (var c in go.m_Components.ToArray()) { c.m_Dying = true; DeactivateComponent(c); }
            foreach (var go in tree)
                foreach (var c in go.m_Components.ToArray())
                    if (c.m_Awoken) Messages.Send(c, "OnDestroy");
            foreach (var go in tree)
            {
                foreach (var c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                }
                go.m_Destroyed = true;
            }
            var parent = root.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(root.m_Transform);
            s_PendingAwake.RemoveAll(c => c.m_Destroyed);
        }

        static void DestroyComponent(Component c)
        {
            c.m_Dying = true;
            DeactivateComponent(c);
            if (c.m_Awoken) Messages.Send(c, "OnDestroy");
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
            s_PendingAwake.Remove(c);
        }

        static void Compact()
        {
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(o => o.m_Destroyed);
            s_Behaviours.RemoveAll(o => o.m_Destroyed);
            Coroutines.Compact();
            Invokes.Compact();
        }

        // ---- frame ----
        internal static void Frame(float dt)
        {
            Input.BeginFrame(dt);
            Time.Advance(dt);
            RunStarts();

            s_FixedAccumulator += (double)dt * Time.timeScale;
            double step = Time.fixedDeltaTime;
            // Unity first caps a frame's time at Time.maximumDeltaTime; here the raw dt times
            // timeScale is added uncapped, so Frame(1f) with a 0.02 s step at time scale 1 runs
            // fifty FixedUpdates.
            while (step > 0 && s_FixedAccumulator >= step - 1e-6)
            {
                s_FixedAccumulator -= step;
                Time.s_InFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Step();
                    Coroutines.ResumeFixed();
                }
                finally { Time.s_InFixedStep = false; }
            }
            if (s_FixedAccumulator < 0) s_FixedAccumulator = 0;

            Broadcast("Update");
            Invokes.Run();
            Coroutines.ResumeFrame();
            foreach (var c in s_Components.ToArray())
                if (c is IFrameAdvance a && !c.m_Destroyed && c.m_EnabledCalled && !c.m_GameObject.m_IsPrefab) a.Advance(Time.deltaTime);
            Broadcast("LateUpdate");
            Render();

            // Queued destroys are carried out only after the render messages, so an object
            // destroyed this frame still gets OnPreRender and OnRenderObject, whereas Unity
            // destroys before rendering.
            ProcessDestroyQueue();
            Scenes.EndOfFrame();
            Compact();
        }

        static void RunStarts()
        {
            var queue = s_StartQueue.ToArray();
            s_StartQueue.Clear();
            foreach (var mb in queue)
            {
                if (mb.m_Started || mb.m_Destroyed || !mb.m_EnabledCalled || mb.m_GameObject.m_IsPrefab) continue;
                mb.m_Started = true;
                if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine) Coroutines.Start(mb, routine, "Start");
            }
        }

        /// <summary>Update/FixedUpdate/LateUpdate for started, enabled scripts on active objects, creation order.</summary>
        static void Broadcast(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnabledCalled && !mb.m_Destroyed && !mb.m_GameObject.m_IsPrefab)
                    Messages.Send(mb, message);
        }

        static void Render()
        {
            foreach (var c in s_Components.ToArray())
                if (c is Camera cam && !cam.m_Destroyed && cam.m_EnabledCalled && !cam.m_GameObject.m_IsPrefab)
                    Messages.SendToObjectEnabled(cam.m_GameObject, "OnPreRender");
            // OnRenderObject goes once per frame to each enabled script, with or without a camera,
            // while Unity calls it after each camera has rendered.
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_EnabledCalled && !mb.m_Destroyed && !mb.m_GameObject.m_IsPrefab)
                    Messages.Send(mb, "OnRenderObject");
        }

        // ---- logging of script exceptions ----
        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + ScriptStackTrace(e));
        }

        /// <summary>The script's part of the stack trace (without the reflection call that ran it).</summary>
        internal static string ScriptStackTrace(Exception e)
        {
            string trace = e.StackTrace ?? "";
            int cut = trace.IndexOf("--- End of stack trace from previous location", StringComparison.Ordinal);
            if (cut >= 0) trace = trace.Substring(0, cut);
            return string.Join("\n", trace.Split('\n').Where(l => !l.Contains("System.Reflection.") && l.Trim().Length > 0));
        }

        // ---- reset ----
        internal static void Shutdown()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform != null && go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed) DestroyNow(go);
            foreach (var a in s_Assets) a.m_Destroyed = true;
            s_Objects.Clear(); s_Components.Clear(); s_Behaviours.Clear(); s_Assets.Clear();
            s_StartQueue.Clear(); s_PendingAwake.Clear(); s_DestroyQueue.Clear();
            s_FixedAccumulator = 0; s_Building = false;
            Coroutines.Reset(); Invokes.Reset();
        }
    }

    /// <summary>Engine components that advance each frame after Update (Animation, Animator).</summary>
    internal interface IFrameAdvance { void Advance(float dt); }
}
