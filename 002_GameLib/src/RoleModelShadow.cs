/*
 * Holds shadow projection settings. RoleModelShadowData pairs a projection direction with an alpha
 * and can be copied. GlobalProjectorData takes a snapshot of a GlobalProjectorManager's direction,
 * alpha, alpha mode, main camera, shadow type and projector camera background color at
 * construction. ResetData writes that snapshot back, so settings changed in between can be
 * restored.
 */
using HonorFore.Graphics.FastShadowProjector;
using HonorFore.App;
using UnityEngine;
using HonorFore.GUI.AorUI;
using DG.Tweening;
using HonorCore.Time;

namespace GameLib
{
    public class RoleModelShadowData
    {
        public Vector3 shadowCameraDirection;
        public float shadowAlpha;

        public RoleModelShadowData(Vector3 _shadowCameraDirection, float _shadowAlpha)
        {
            shadowCameraDirection = _shadowCameraDirection;
            shadowAlpha = _shadowAlpha;
        }

        /// <summary>
        /// Copies both fields; Vector3 is a struct, so the copied direction is independent of the
        /// source.
        /// </summary>
        public RoleModelShadowData(RoleModelShadowData _data)
        {
            shadowCameraDirection = _data.shadowCameraDirection;
            shadowAlpha = _data.shadowAlpha;
        }
    }

    public class GlobalProjectorData : RoleModelShadowData
    {
        bool isAlpha;
        Camera mainCamera;
        Color projectCameraBackColor;
        GlobalProjectorManager.ShadowType globalShadowType;
        GlobalProjectorManager globalMgr;

        public GlobalProjectorData(GlobalProjectorManager _globalMgr) : base(_globalMgr.GlobalProjectionDir, _globalMgr.AlphaShadowAlpha)
        {
            isAlpha = _globalMgr.AlphaMode;
            mainCamera = _globalMgr.getMainCamera();
            projectCameraBackColor = _globalMgr.ProjectorCamera.backgroundColor;
            globalShadowType = _globalMgr.GlobalShadowType;
            globalMgr = _globalMgr;
        }

        /// <summary>
        /// Writes to the manager given at construction. Because the direction and alpha fields are
        /// public, any change made to them on this object since then is what gets written.
        /// </summary>
        public void ResetData()
        {
            globalMgr.AlphaMode = isAlpha;
            globalMgr.SetMainCamera(mainCamera);
            globalMgr.GlobalProjectionDir = shadowCameraDirection;
            globalMgr.AlphaShadowAlpha = shadowAlpha;
            globalMgr.GlobalShadowType = globalShadowType;
            globalMgr.ProjectorCamera.backgroundColor = projectCameraBackColor;
        }
    }
}
