// Stand-in for Unity 4's Camera: perspective and orthographic projection between world, viewport and screen space.
using System;

namespace UnityEngine
{
    // The camera looks along its transform's forward (+z); its scale is ignored. Screen origin is bottom-left,
    // the z of a screen or viewport point is the distance in front of the camera along its view direction.
    public sealed class Camera : Behaviour
    {
        float m_FieldOfView = 60f;
        float m_Near = 0.3f;
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        float m_Depth;
        int m_CullingMask = -1;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera on an active live object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindLive<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
        [Obsolete("Unity 4: use Camera.main")] public static Camera mainCamera { get { return main; } }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        // Normalized viewport rectangle on the screen.
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public Rect pixelRect
        {
            get { float w = Screen.width, h = Screen.height; return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h); }
        }
        // pixelRect's width / height.
        public float aspect
        {
            get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
        }

        Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromView(Vector3 view) { return transform.position + transform.rotation * view; }
        // Half the height of the view at distance z in front of the camera.
        float HalfHeight(float z) { return m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToView(position);
            float hh = HalfHeight(v.z), hw = hh * aspect;
            return new Vector3(0.5f + v.x / (2f * hw), 0.5f + v.y / (2f * hh), v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z), hw = hh * aspect;
            return FromView(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // From the near clip plane through the point (z of the point is ignored).
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_Near));
            Vector3 dir = m_Orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
