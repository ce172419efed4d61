// Engine stand-in (UnityEngine): finding and calling script messages (Awake, Update, OnTriggerEnter ...) by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A message method: the most-derived declaration of that name (any access, 0 or 1 parameter).</summary>
    internal sealed class MessageMethod
    {
        public MethodInfo Method;
        public MethodInfo WithArg;   // 1-parameter overload on the same class, if any
        public MethodInfo NoArg;     // 0-parameter overload on the same class, if any

        public object Invoke(object target, object arg, bool hasArg = true)
        {
            MethodInfo m = hasArg ? (WithArg ?? NoArg) : (NoArg ?? WithArg);
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                else if (arg != null && !pt.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, pt);
                args = new[] { arg };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MessageMethod> s_Cache = new Dictionary<(Type, string), MessageMethod>();
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Walks from the most-derived class up to MonoBehaviour; the first class declaring the name wins.</summary>
        public static MessageMethod Find(Type type, string name)
        {
            var key = (type, name);
            if (s_Cache.TryGetValue(key, out var found)) return found;
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo noArg = null, withArg = null;
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && noArg == null) noArg = m;
                    else if (n == 1 && withArg == null) withArg = m;
                }
                if (noArg != null || withArg != null)
                {
                    found = new MessageMethod { Method = noArg ?? withArg, NoArg = noArg, WithArg = withArg };
                    break;
                }
            }
            s_Cache[key] = found;
            return found;
        }

        /// <summary>Calls the message on a script; exceptions are logged and swallowed. Returns the method's result.</summary>
        public static object Send(Component c, string name, object arg = null, bool hasArg = false)
        {
            if (!(c is MonoBehaviour) || c.m_Destroyed || c.m_GameObject == null || c.m_GameObject.m_IsPrefab) return null;
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, arg, hasArg); }
            catch (Exception e) { Engine.LogException(e); return null; }
        }

        /// <summary>Sends to every script of an active object (disabled scripts included, as Unity does for physics messages).</summary>
        public static void SendToObject(GameObject go, string name, object arg, bool hasArg = true)
        {
            if (go == null || go.m_Destroyed || go.m_IsPrefab || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour && c.m_Awoken && !c.m_Destroyed) Send(c, name, arg, hasArg);
        }

        /// <summary>Sends to the enabled scripts of an active object (render messages).</summary>
        public static void SendToObjectEnabled(GameObject go, string name)
        {
            if (go == null || go.m_Destroyed || go.m_IsPrefab || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour && c.m_EnabledCalled && !c.m_Destroyed) Send(c, name);
        }
    }
}
