// Engine stand-in (UnityEngine): Object, the base of everything the engine owns; destroyed objects compare equal to null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        internal bool m_Dying;          // destruction under way (OnDisable/OnDestroy running)
        string m_Name = "";

        public Object() { if (!(this is Component) && !(this is GameObject)) Engine.RegisterAsset(this); }

        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return m_InstanceID; }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }

        internal Object ShallowCopy() { var c = (Object)MemberwiseClone(); c.m_InstanceID = ++s_NextId; return c; }

        /// <summary>An asset's copy (Material, Mesh, clips): its own containers, shared contents.</summary>
        internal virtual Object CloneAsset() { var c = (Object)MemberwiseClone(); c.m_InstanceID = ++s_NextId; Engine.RegisterAsset(c); return c; }

        // ---- creation and destruction ----
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        /// <summary>
        /// Flags any object, child or root, while Unity's DontDestroyOnLoad only works on root
        /// GameObjects or on components of root GameObjects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.m_KeepOnLoad = true;
        }

        // ---- search (active scene objects only) ----
        public static Object FindObjectOfType(Type type) { return Engine.FindActive(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.FindActive(type).ToArray();
            var result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
