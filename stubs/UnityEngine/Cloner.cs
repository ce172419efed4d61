// Engine stand-in (UnityEngine): Object.Instantiate - copies an object tree and points the copy's references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var objects = new List<GameObject>();
            var components = new List<Component>();
            GameObject root = CopyObject(source, null, map, objects, components);
            root.name = source.name + "(Clone)";
            root.m_Transform.localPosition = position ?? source.m_Transform.position;
            root.m_Transform.localRotation = rotation ?? source.m_Transform.rotation;
            root.m_Transform.localScale = source.m_Transform.localScale;

            Func<object, object> remap = v => Remap(v, map);
            foreach (var c in components) c.OnCloned(remap);
            // Every instance field that the game's classes declare is copied and remapped, private
            // and non-serialized ones included, whereas Unity's Instantiate copies only the fields
            // it serializes.
            foreach (var c in components) RemapFields(c, map);

            // While a scene is being built, the copies wait for the build's end before their
            // Awake, unlike Unity, which wakes an active clone inside Instantiate.
            if (Engine.s_Building) foreach (var c in components) Engine.AddPending(c);
            else foreach (var go in objects) Engine.ActivateObject(go);
            return (Object)map[original];
        }

        static GameObject CopyObject(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> objects, List<Component> components)
        {
            var dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            objects.Add(dst);
            foreach (var c in src.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                copy.m_Destroyed = copy.m_Dying = copy.m_Awoken = copy.m_EnabledCalled = copy.m_Started = copy.m_Pending = false;
                if (copy is Transform t) { t.m_Parent = null; t.m_Children = new List<Transform>(); }
                Engine.Attach(dst, copy);
                map[c] = copy;
                components.Add(copy);
            }
            dst.m_Transform.SetParentRaw(parent);
            foreach (var child in src.m_Transform.m_Children.ToArray())
                if (!child.m_Destroyed) CopyObject(child.m_GameObject, dst.m_Transform, map, objects, components);
            return dst;
        }

        // ---- field remapping (scripts' own fields) ----
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Assembly s_Core = typeof(object).Assembly;
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Instance fields declared by non-engine classes (base classes included) that may hold references.</summary>
        static FieldInfo[] FieldsOf(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != s_Engine && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (MayHoldReferences(f.FieldType)) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static bool MayHoldReferences(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsPointer || t == typeof(string) || t == typeof(decimal)) return false;
            if (t.IsValueType) return t.Assembly != s_Engine && t.Assembly != s_Core;
            return true;
        }

        static void RemapFields(object target, Dictionary<object, object> map)
        {
            foreach (var f in FieldsOf(target.GetType()))
            {
                object v = f.GetValue(target);
                object r = Remap(v, map);
                if (!ReferenceEquals(v, r)) f.SetValue(target, r);
            }
        }

        /// <summary>Objects in the original tree become their copies; arrays and List&lt;T&gt; are copied element by
        /// element; [Serializable] classes of the game are deep-copied; anything else is shared.</summary>
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            if (map.TryGetValue(v, out var found)) return found;
            if (v is Object) return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                map[v] = copy;
                if (a.Rank == 1 && MayHoldReferences(t.GetElementType()))
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                bool deep = MayHoldReferences(t.GetGenericArguments()[0]);
                foreach (var item in (IList)v) copy.Add(deep ? Remap(item, map) : item);
                return copy;
            }
            // A Dictionary or another core or engine type ends up shared by the original and the
            // copy; Unity does not serialize such collections, so its copy would not hold the
            // original's instance.
            if (t.Assembly == s_Core || t.Assembly == s_Engine || typeof(Delegate).IsAssignableFrom(t)) return v;
            if (t.IsValueType)
            {
                object boxed = s_MemberwiseClone.Invoke(v, null);
                RemapFields(boxed, map);
                return boxed;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = s_MemberwiseClone.Invoke(v, null);
                map[v] = copy;
                RemapFields(copy, map);
                return copy;
            }
            return v;
        }
    }
}
