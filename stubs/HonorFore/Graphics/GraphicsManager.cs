// Stand-in for HonorFore's GraphicsManager (HonorFore.Graphics): the game's cameras, shadows, quality
// level and post-processing; nothing is drawn.
using System.Collections.Generic;
using HonorFore.Graphics.FastShadowProjector;
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class GraphicsManager : MonoBehaviour
    {
        private readonly List<GameObject> _shadowed = new List<GameObject>();

        /// <summary>Drawing paused (the cameras stay as they are).</summary>
        public bool stopRender;

        /// <summary>The post-processing step the game chose.</summary>
        public PostDrawCard drawCard;

        /// <summary>Quality level (0 lowest); shadows are drawn above 0.</summary>
        public int GraphicsQuality;

        public GlobalProjectorManager shadowMgr { get; private set; }

        /// <summary>The camera of the game's world.</summary>
        public Camera mainCamera { get; private set; }

        /// <summary>The camera of the scene shown now (battle, city, map).</summary>
        public Camera CurrentSubCamera { get; private set; }

        public GlobalProjectorManager.ShadowResolutions ShadowResolution
        {
            get { return shadowMgr.ShadowResolution; }
            set { shadowMgr.ShadowResolution = value; }
        }

        private void Awake()
        {
            mainCamera = CreateCamera("MainCamera");
            CurrentSubCamera = CreateCamera("SubCamera");
            GameObject go = new GameObject("GlobalProjectorManager");
            go.transform.SetParent(transform, false);
            shadowMgr = go.AddComponent<GlobalProjectorManager>();
            shadowMgr.SetMainCamera(mainCamera);
        }

        private Camera CreateCamera(string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(transform, false);
            return go.AddComponent<Camera>();
        }

        /// <summary>The object casts a projected shadow.</summary>
        public void AddShadow(GameObject obj)
        {
            _shadowed.RemoveAll(o => o == null);
            if (obj != null && !_shadowed.Contains(obj))
            {
                _shadowed.Add(obj);
            }
        }

        /// <summary>The camera the shadows are projected for.</summary>
        public void SetShadowCamera(Camera camera)
        {
            shadowMgr.SetMainCamera(camera);
        }

        /// <summary>Stops the camera's shaking and puts it back in place.</summary>
        public void DoKillCameraShake()
        {
            DG.Tweening.DOTween.Kill(mainCamera.transform, true);
        }
    }
}
