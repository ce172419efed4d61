// Engine stand-in (UnityEngine): Host, the surface the example and the tests drive the engine through.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<string> s_Errors = new List<string>();
        static string s_PlayerPrefsPath;

        /// <summary>Names a layer for LayerMask.NameToLayer.</summary>
        public static void SetLayerName(int layer, string name) { LayerMask.SetName(layer, name); }

        /// <summary>File PlayerPrefs.Save writes; setting it loads the file when it exists.</summary>
        public static string PlayerPrefsPath
        {
            get { return s_PlayerPrefsPath; }
            set { s_PlayerPrefsPath = value; PlayerPrefs.LoadFile(value); }
        }

        /// <summary>When true, Debug.Log and LogWarning are not written (errors still are).</summary>
        public static bool Quiet { get; set; }

        /// <summary>Every Debug.LogError / logged exception, in order.</summary>
        public static List<string> Errors { get { return s_Errors; } }

        /// <summary>True once a script called Application.Quit.</summary>
        public static bool QuitRequested { get { return Application.s_QuitRequested; } }

        /// <summary>A scene: build makes its objects (AddComponent defers Awake/OnEnable until build returns).</summary>
        public static void RegisterScene(int index, string name, Action build) { Scenes.Register(index, name, build); }

        /// <summary>Marks the tree as an asset: no messages, not found, not simulated; Instantiate gives scene copies.</summary>
        public static void MakePrefab(GameObject root) { if (root) Engine.MakePrefab(root); }

        /// <summary>Application.isPlaying becomes true and scene 0 loads at once.</summary>
        public static void Start()
        {
            Application.s_IsPlaying = true;
            Scenes.Load(Scenes.Resolve(0), false);
        }

        /// <summary>One frame: input, time, Start, fixed steps + physics, Update, Invoke/coroutines,
        /// animation, LateUpdate, render messages, destroys, level loads.</summary>
        public static void Frame(float dt = 0.02f) { Engine.Frame(dt); }

        /// <summary>Frames of 0.02 s until that much time has run.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / 0.02);
            if (frames < 1 && seconds > 0) frames = 1;
            for (int i = 0; i < frames; i++) Frame(0.02f);
        }

        public static void QueueTouch(int fingerId, Vector2 position, TouchPhase phase) { Input.QueueTouch(fingerId, position, phase); }
        public static void QueueKey(KeyCode key) { Input.QueueKey(key); }

        /// <summary>Every live scene GameObject (active or not, no prefabs), creation order.</summary>
        public static List<GameObject> SceneObjects() { return Engine.LiveSceneObjects().ToList(); }

        /// <summary>Destroys everything and resets every engine state: a fresh engine (Quiet is kept).</summary>
        public static void Shutdown()
        {
            Engine.Shutdown();
            Scenes.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Physics.Reset();
            LayerMask.Reset();
            Shader.ResetGlobals();
            s_Errors.Clear();
            PlayerPrefs.Clear();
            s_PlayerPrefsPath = null;
            Application.s_IsPlaying = false;
            Application.s_QuitRequested = false;
            Application.s_LoadedLevel = -1;
            Application.s_LoadedLevelName = "";
        }
    }
}
