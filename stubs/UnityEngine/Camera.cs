// Stand-in for Unity's Camera (UnityEngine): nothing is drawn, but its projection is worked out
// from its transform, field of view (or orthographic size) and the screen, so points convert
// between world, screen and viewport as in Unity.
using System;

namespace UnityEngine
{
    public sealed partial class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private bool m_Orthographic;

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        [Obsolete("use Camera.fieldOfView instead.")]
        public float fov
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        /// <summary>
        /// The aspect is always the screen's width over its height and has no setter, unlike Unity,
        /// where Camera.aspect can also be set.
        /// </summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);

        public bool allowHDR { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Component component in SceneObjects.FindComponents(typeof(Camera)))
                {
                    Camera camera = (Camera)component;
                    if (camera.isActiveAndEnabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Half the view's height and width at distance 1 (perspective) or in units (orthographic).</summary>
        private Vector2 HalfExtent
        {
            get
            {
                float halfHeight = m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);
                return new Vector2(halfHeight * aspect, halfHeight);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
            Vector2 half = HalfExtent;
            float scale = m_Orthographic ? 1f : (Math.Abs(v.z) < 1E-06f ? 1E-06f : v.z);
            return new Vector3((v.x / scale / half.x + 1f) / 2f, (v.y / scale / half.y + 1f) / 2f, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            // Screen and viewport points here are always measured against the whole screen, unlike
            // Unity, where they are relative to the camera's pixel rect, which is smaller than the
            // screen when the camera's viewport rect is.
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        /// <summary>The world point at the screen point, position.z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            Vector2 half = HalfExtent;
            float scale = m_Orthographic ? 1f : position.z;
            Vector3 local = new Vector3((viewport.x * 2f - 1f) * half.x * scale, (viewport.y * 2f - 1f) * half.y * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            Vector2 half = HalfExtent;
            Transform t = transform;
            Vector3 x = new Vector3((viewport.x * 2f - 1f) * half.x, (viewport.y * 2f - 1f) * half.y, 0f);
            if (m_Orthographic)
            {
                return new Ray(t.position + t.rotation * new Vector3(x.x, x.y, m_NearClipPlane), t.forward);
            }
            Vector3 direction = t.rotation * new Vector3(x.x, x.y, 1f);
            return new Ray(t.position + direction * m_NearClipPlane, direction);
        }
    }
}
