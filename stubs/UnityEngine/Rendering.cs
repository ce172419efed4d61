// Engine stand-in (UnityEngine): rendering state only (renderers, meshes, materials, shaders, textures, text); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool[] m_Own = new bool[0];   // which slots hold this renderer's own copy
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot(0, value, false); }
        }
        /// <summary>Reading gives the renderer its own copy of the shared material the first time.</summary>
        public Material material
        {
            get { return OwnSlot(0); }
            set { SetSlot(0, value, false); }
        }

        Material OwnSlot(int i)
        {
            if (i >= m_Materials.Length || m_Materials[i] == null) return null;
            if (!m_Own[i])
            {
                var copy = new Material(m_Materials[i]);
                copy.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = copy;
                m_Own[i] = true;
            }
            return m_Materials[i];
        }
        void SetSlot(int i, Material m, bool own)
        {
            if (m_Materials.Length <= i)
            {
                Array.Resize(ref m_Materials, i + 1);
                Array.Resize(ref m_Own, i + 1);
            }
            m_Materials[i] = m;
            m_Own[i] = own;
        }

        internal override void OnCloned(Func<object, object> remap)
        {
            m_Materials = (Material[])m_Materials.Clone();
            m_Own = new bool[m_Materials.Length];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        internal override void OnCloned(Func<object, object> remap)
        {
            base.OnCloned(remap);
            bones = (Transform[])remap(bones);
            rootBone = (Transform)remap(rootBone);
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Own;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Own = false; } }
        /// <summary>Reading gives the filter its own copy of the shared mesh the first time.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Own = true; }
                else if (!m_Own) { var copy = (Mesh)m_Mesh.CloneAsset(); copy.name = m_Mesh.name + " Instance"; m_Mesh = copy; m_Own = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Own = false; }
        }
        internal override void OnCloned(Func<object, object> remap) { m_Own = false; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Bounds m_Bounds;

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); m_Bounds = b;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();
        static readonly Dictionary<string, Matrix4x4> s_GlobalMatrices = new Dictionary<string, Matrix4x4>();
        static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();

        Shader(string name) { this.name = name; }

        /// <summary>Makes (once) and returns the shader of that name.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // In this stub, any name (even one no shader has) gives a shader, made on first
            // request and cached. Unity's Shader.Find returns null for a name it cannot find.
            if (!s_Shaders.TryGetValue(name, out var s) || !s) s_Shaders[name] = s = new Shader(name);
            return s;
        }
        /// <summary>
        /// Every shader here reports queue 2000. In Unity the value comes from the shader's own
        /// queue tag.
        /// </summary>
        public int renderQueue { get { return 2000; } }

        public static void SetGlobalTexture(string propertyName, Texture tex) { s_GlobalTextures[propertyName] = tex; }
        public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { s_GlobalMatrices[propertyName] = mat; }
        public static Matrix4x4 GetGlobalMatrix(string propertyName) { return s_GlobalMatrices.TryGetValue(propertyName, out var v) ? v : Matrix4x4.identity; }

        internal static void ResetGlobals()
        {
            s_Shaders.Clear(); s_GlobalTextures.Clear(); s_GlobalMatrices.Clear(); s_GlobalFloats.Clear(); s_GlobalVectors.Clear();
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        int? m_RenderQueue;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
            m_RenderQueue = source.m_RenderQueue;
        }

        public Shader shader { get; set; }
        public int renderQueue { get { return m_RenderQueue ?? (shader != null ? shader.renderQueue : 2000); } set { m_RenderQueue = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public Color GetColor(string propertyName)
        {
            if (m_Colors.TryGetValue(propertyName, out var c)) return c;
            if (m_Vectors.TryGetValue(propertyName, out var v)) return v;
            return propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { return m_Floats.TryGetValue(propertyName, out var f) ? f : 0f; }
        public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
        public Vector4 GetVector(string propertyName)
        {
            if (m_Vectors.TryGetValue(propertyName, out var v)) return v;
            if (m_Colors.TryGetValue(propertyName, out var c)) return c;
            return Vector4.zero;
        }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Colors = new Dictionary<string, Color>(mat.m_Colors);
            m_Floats = new Dictionary<string, float>(mat.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(mat.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(mat.m_Scales);
        }

        internal override Object CloneAsset()
        {
            return new Material(this);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[Math.Max(0, width * height)]; }
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.m_Pixels = (Color[])m_Pixels.Clone(); return t; }
    }

    public sealed class Resources
    {
        /// <summary>Every live object of the type, assets and prefabs included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new List<Object>();
            foreach (var a in Engine.s_Assets) if (!a.m_Destroyed && type.IsInstanceOfType(a)) list.Add(a);
            foreach (var g in Engine.s_Objects) if (!g.m_Destroyed && type.IsInstanceOfType(g)) list.Add(g);
            foreach (var c in Engine.s_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            var arr = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
            for (int i = 0; i < list.Count; i++) arr[i] = list[i];
            return arr;
        }
    }

    public sealed class GL
    {
        /// <summary>
        /// Empty body: nothing is cleared here, while Unity clears the target with the camera's
        /// skybox.
        /// </summary>
        public static void ClearWithSkybox(bool clearDepth, Camera camera) { }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Gizmo drawing does nothing in this stub; only the color property keeps a value.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    // ---- text ----
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class GUIElement : Behaviour
    {
    }

    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = "";
    }
}
