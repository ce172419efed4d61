// Engine stand-in (UnityEngine): Application and the scene loading behind it (scenes are builders the host registers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, LinuxPlayer = 13,
        FlashPlayer = 15, WP8Player = 20, BlackBerryPlayer = 22,
    }

    public sealed class Application
    {
        internal static bool s_IsPlaying;
        internal static bool s_QuitRequested;
        internal static int s_LoadedLevel = -1;
        internal static string s_LoadedLevelName = "";

        public static bool isPlaying { get { return s_IsPlaying; } }
        /// <summary>
        /// A fixed value in this stub; Unity reports the platform the player is actually running
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }

        public static void LoadLevel(int index) { Scenes.Request(Scenes.Resolve(index), false, null); }
        public static void LoadLevelAdditive(string name) { Scenes.Request(Scenes.Resolve(name), true, null); }
        public static AsyncOperation LoadLevelAsync(string name) { return Scenes.RequestAsync(Scenes.Resolve(name), false); }

        /// <summary>
        /// Only sets a flag for the host to read; Unity's Quit shuts the player down (and is
        /// ignored in the editor).
        /// </summary>
        public static void Quit() { s_QuitRequested = true; }
    }

    internal static class Scenes
    {
        sealed class Scene { public int Index; public string Name; public Action Build; }
        sealed class LoadRequest { public int Index; public bool Additive; public AsyncOperation Op; }

        static readonly Dictionary<int, Scene> s_Scenes = new Dictionary<int, Scene>();
        static readonly List<LoadRequest> s_Requests = new List<LoadRequest>();

        public static void Register(int index, string name, Action build)
        {
            s_Scenes[index] = new Scene { Index = index, Name = name, Build = build };
        }

        public static int Resolve(int index)
        {
            if (s_Scenes.ContainsKey(index)) return index;
            Debug.LogError("Level at index " + index + " couldn't be loaded because it has not been added to the build settings.");
            return -1;
        }
        public static int Resolve(string name)
        {
            var s = s_Scenes.Values.FirstOrDefault(x => x.Name == name);
            if (s != null) return s.Index;
            Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            return -1;
        }

        public static void Request(int index, bool additive, AsyncOperation op)
        {
            if (index < 0) return;
            s_Requests.Add(new LoadRequest { Index = index, Additive = additive, Op = op });
        }
        public static AsyncOperation RequestAsync(int index, bool additive)
        {
            if (index < 0) return null;
            var op = new AsyncOperation();
            Request(index, additive, op);
            return op;
        }

        /// <summary>End of frame: async loads gain 0.3 progress (held at 0.9 until activation is allowed);
        /// due loads happen now.</summary>
        public static void EndOfFrame()
        {
            foreach (var r in s_Requests.ToArray())
            {
                if (r.Op != null)
                {
                    r.Op.m_Steps++;
                    // Progress advances by frames, not by how much the scene has to load: 0.3,
                    // then 0.6, then 0.9 from the third frame on, whereas Unity's progress follows
                    // the real loading.
                    r.Op.progress = r.Op.m_Steps >= 3 ? 0.9f : r.Op.m_Steps * 0.3f;
                    if (r.Op.m_Steps < 3 || !r.Op.allowSceneActivation) continue;
                    // Activation takes one more frame, as in Unity, so a tap that allowed it ends
                    // on the loading screen.
                    if (!r.Op.m_Activating) { r.Op.m_Activating = true; continue; }
                }
                s_Requests.Remove(r);
                Load(r.Index, r.Additive);
                if (r.Op != null) { r.Op.progress = 1f; r.Op.isDone = true; }
            }
        }

        /// <summary>Unloads the current scene (all but DontDestroyOnLoad) unless additive, then builds the new one.</summary>
        public static void Load(int index, bool additive)
        {
            if (!s_Scenes.TryGetValue(index, out var scene)) return;
            if (!additive)
            {
                foreach (var go in Engine.s_Objects.ToArray())
                {
                    if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
                    if (go.m_IsPrefab ? go.m_FromBuild : !go.m_KeepOnLoad) Engine.DestroyNow(go);
                }
                Application.s_LoadedLevel = index;
                Application.s_LoadedLevelName = scene.Name;
                Time.s_TimeSinceLevelLoad = 0;
            }
            bool outer = !Engine.s_Building;
            Engine.s_Building = true;
            try { scene.Build?.Invoke(); }
            catch (Exception e) { Engine.LogException(e); }
            finally { if (outer) Engine.s_Building = false; }
            if (outer) Engine.RunPendingAwakes();
        }

        public static void Reset() { s_Scenes.Clear(); s_Requests.Clear(); }
    }
}
