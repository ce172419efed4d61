// Engine stand-in (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal int m_Order;          // creation order
        internal bool m_Awoken;        // Awake sent
        internal bool m_EnabledCalled; // OnEnable sent and no OnDisable since
        internal bool m_Started;       // Start sent
        internal bool m_Pending;       // added while a scene was being built: Awake waits for the build's end

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
        public override string name
        {
            get { return m_GameObject == null ? base.name : m_GameObject.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        // Unity 4 shortcuts
        public Renderer renderer { get { return m_GameObject.renderer; } }
        public Collider collider { get { return m_GameObject.collider; } }
        public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
        public Camera camera { get { return m_GameObject.camera; } }
        public AudioSource audio { get { return m_GameObject.audio; } }
        public Animation animation { get { return m_GameObject.animation; } }

        /// <summary>Engine components copy their own containers when the object tree is instantiated.</summary>
        internal virtual void OnCloned(Func<object, object> remap) { }
        /// <summary>Called as the component turns on (before OnEnable).</summary>
        internal virtual void OnEngineEnable() { }
        /// <summary>Whether the engine treats the component as on (Behaviour.enabled; always for the rest).</summary>
        internal virtual bool IsOn { get { return true; } }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
        internal override bool IsOn { get { return m_Enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.Method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, value); }
            catch (Exception e) { Engine.LogException(e); return null; }
            return Coroutines.Start(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_Name == methodName); }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
    }
}
