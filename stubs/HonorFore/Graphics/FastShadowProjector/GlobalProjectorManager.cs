// Stand-in for HonorFore's GlobalProjectorManager (HonorFore.Graphics.FastShadowProjector): the
// settings of the projected shadows (direction, alpha, quality, cameras); nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics.FastShadowProjector
{
    public partial class GlobalProjectorManager : MonoBehaviour
    {
        public enum ShadowType
        {
            /// <summary>Shadows drawn in real time at low resolution.</summary>
            RealtimeLowRes,
            /// <summary>Shadows from a depth texture.</summary>
            DEPTH_SHADOW
        }

        public enum ShadowResolutions
        {
            Middle,
            High
        }

        private Camera _mainCamera;

        public bool AlphaMode;

        public float AlphaShadowAlpha = 1f;

        public Vector3 GlobalProjectionDir = new Vector3(0f, -1f, 0f);

        public ShadowType GlobalShadowType;

        public ShadowResolutions ShadowResolution = ShadowResolutions.Middle;

        /// <summary>The camera the shadows are drawn with.</summary>
        public Camera ProjectorCamera { get; private set; }

        private void Awake()
        {
            GameObject go = new GameObject("ProjectorCamera");
            go.transform.SetParent(transform, false);
            ProjectorCamera = go.AddComponent<Camera>();
        }

        public Camera getMainCamera()
        {
            return _mainCamera;
        }

        public void SetMainCamera(Camera camera)
        {
            _mainCamera = camera;
        }
    }
}
