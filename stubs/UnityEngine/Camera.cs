// Engine stand-in (UnityEngine): Camera, perspective projection between world, viewport and screen (0,0 bottom-left).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Color = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float? m_Aspect;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get { return m_Aspect ?? (float)Screen.width / Screen.height; } set { m_Aspect = value; } }
        public void ResetAspect() { m_Aspect = null; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.s_Components)
                    if (c is Camera cam && Live(cam) && cam.m_GameObject.tag == "MainCamera") return cam;
                return null;
            }
        }
        public static Camera current { get { return null; } }
        public static Camera[] allCameras { get { return Engine.s_Components.OfType<Camera>().Where(Live).ToArray(); } }
        static bool Live(Camera c) { return !c.m_Destroyed && c.enabled && !c.m_GameObject.m_IsPrefab && c.m_GameObject.activeInHierarchy; }

        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); } }

        // ---- screen <-> viewport ----
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }

        // ---- rays ----
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
        public Ray ViewportPointToRay(Vector3 position)
        {
            float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
            Vector3 local = new Vector3(x * TanHalfFov * aspect, y * TanHalfFov, 1f);
            Quaternion rot = transform.rotation;
            Vector3 origin = transform.position + rot * (local * nearClipPlane);
            return new Ray(origin, rot * local.normalized);
        }

        // ---- world <-> viewport/screen (z = depth along the view) ----
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float w = Math.Abs(z) < 1e-12f ? 1e-12f : z;
            float x = local.x / (w * TanHalfFov * aspect), y = local.y / (w * TanHalfFov);
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
            Vector3 local = new Vector3(x * TanHalfFov * aspect * position.z, y * TanHalfFov * position.z, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
        }
        public Matrix4x4 projectionMatrix
        {
            get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
        }
    }
}
