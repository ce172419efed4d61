// Engine stand-in (UnityEngine): Camera, perspective projection between world, viewport and screen (0,0 bottom-left).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? m_Aspect;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get { return m_Aspect ?? (float)Screen.width / Screen.height; } set { m_Aspect = value; } }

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
        static bool Live(Camera c) { return !c.m_Destroyed && c.enabled && !c.m_GameObject.m_IsPrefab && c.m_GameObject.activeInHierarchy; }

        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); } }

        // ---- screen <-> viewport ----
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }

        // ---- rays ----
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
        /// <summary>
        /// Rays always spread from a perspective frustum here; Unity casts parallel rays for an
        /// orthographic camera.
        /// </summary>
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
    }
}
