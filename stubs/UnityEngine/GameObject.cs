// Engine stand-in (UnityEngine): GameObject, a named, tagged, layered holder of components in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;       // an asset: no messages, not found, not simulated
        internal bool m_KeepOnLoad;     // DontDestroyOnLoad
        internal bool m_FromBuild;      // made while a scene builder ran
        internal int m_Order;           // creation order

        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Engine.RegisterGameObject(this);
            if (withTransform) Engine.Attach(this, new Transform());
        }

        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any string is stored as the tag here, with null turned into Untagged, while Unity throws
        /// for a tag that is not defined.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        /// <summary>
        /// Any int is kept as the layer here, while Unity logs an error for a value outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }

        // ---- activity ----
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            var before = Engine.ActiveSubtree(this);
            m_ActiveSelf = value;
            Engine.ApplyActivityChange(before, Engine.ActiveSubtree(this));
        }
        [Obsolete("gameObject.SetActiveRecursively() is obsolete. Use GameObject.SetActive(), which is now inherited by children.")]
        public void SetActiveRecursively(bool state)
        {
            if (m_Destroyed) return;
            var before = Engine.ActiveSubtree(this);
            foreach (var go in Engine.Subtree(this)) go.m_ActiveSelf = state;
            Engine.ApplyActivityChange(before, Engine.ActiveSubtree(this));
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return Collect(typeof(T), false, true).Cast<T>().ToArray(); }

        public Component GetComponentInChildren(Type type) { return Collect(type, true, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), true, includeInactive).Cast<T>().ToArray(); }

        /// <summary>Components of the type on this object (and its children, depth first); in children mode
        /// inactive objects count only with includeInactive, like Unity.</summary>
        internal IEnumerable<Component> Collect(Type type, bool children, bool includeInactive)
        {
            var objects = children ? Engine.Subtree(this) : new List<GameObject> { this };
            foreach (var go in objects)
            {
                if (children && !includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- Unity 4 shortcuts ----
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        // ---- search ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (var go in Engine.LiveSceneObjects())
                    if (go.m_Transform.m_Parent == null && go.name == rootName && go.activeInHierarchy)
                    {
                        if (slash < 0) return go;
                        var t = go.m_Transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in Engine.LiveSceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
