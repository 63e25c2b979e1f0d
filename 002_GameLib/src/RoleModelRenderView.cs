using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Components;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Shows a hero or dragon model in the UI: the component sits on the off-screen model prefab
    /// (CommRes/Common/Model/RoleModelPrefab); it loads the model under itself and renders it
    /// into the given RenderTXView. A new model replaces the one shown.
    /// </summary>
    public class RoleModelRenderView : MonoBehaviour
    {
        private const int DEFAULT_TEXTURE_SIZE = 512;
        private const float DEFAULT_CAMERA_SIZE = 35.9f;

        public enum ModelType
        {
            Role,               //武将展示
            RoleSelectView,     //创建角色时的角色展示
        }

        /// <summary>
        /// The model whose shadow the scene's projector draws (set by SetModelShadow); reset when
        /// the role select page closes.
        /// </summary>
        public class GlobalProjectData
        {
            public GameObject model;

            public void ResetData()
            {
                model = null;
            }
        }

        public static GlobalProjectData mGlobalProjectData;

        private GameObject m_model;
        private RenderTXView m_renderTX;
        private ModelType m_type;

        public void InitRoleRenderView(RoleConfig config, RenderTXView renderTX, Vector3 position, Vector3 scale, CallBack<GameObject> callBack, ELoadType loadType = ELoadType.Default, float cameraSize = DEFAULT_CAMERA_SIZE)
        {
            InitRoleRenderView(config.model, renderTX, position, scale, Vector3.zero, DEFAULT_TEXTURE_SIZE, callBack, loadType, cameraSize);
        }

        public void InitRoleRenderView(string path, RenderTXView renderTX, Vector3 position, Vector3 scale, ModelType type, CallBack<GameObject> callBack, ELoadType loadType = ELoadType.Default, float cameraSize = DEFAULT_CAMERA_SIZE)
        {
            m_type = type;
            InitRoleRenderView(path, renderTX, position, scale, Vector3.zero, DEFAULT_TEXTURE_SIZE, callBack, loadType, cameraSize);
        }

        public void InitRoleRenderView(string path, RenderTXView renderTX, Vector3 position, Vector3 scale, Vector3 rotation, CallBack<GameObject> callBack, ELoadType loadType = ELoadType.Default, float cameraSize = DEFAULT_CAMERA_SIZE)
        {
            InitRoleRenderView(path, renderTX, position, scale, rotation, DEFAULT_TEXTURE_SIZE, callBack, loadType, cameraSize);
        }

        /// <summary>
        /// Loads the model at path and places it (position, scale, euler rotation) in front of
        /// the view's camera; textureSize is the side of the render texture.
        /// </summary>
        public void InitRoleRenderView(string path, RenderTXView renderTX, Vector3 position, Vector3 scale, Vector3 rotation, int textureSize, CallBack<GameObject> callBack, ELoadType loadType = ELoadType.Default, float cameraSize = DEFAULT_CAMERA_SIZE)
        {
            m_renderTX = renderTX;
            renderTX.InitRender(new Vector2(textureSize, textureSize), 1, 24, TextureWrapMode.Clamp, FilterMode.Bilinear, 0);
            SetCameraRolOrthographicSize(cameraSize);
            ResourceTool.CreatObj(path, (GameObject model) =>
            {
                if (model == null)
                {
                    return;
                }
                if (this == null)
                {
                    Destroy(model);
                    return;
                }
                Clear();
                m_model = model;
                model.transform.SetParent(transform, false);
                model.transform.localPosition = position;
                model.transform.localScale = scale;
                model.transform.localRotation = Quaternion.Euler(rotation);
                model.SetActive(true);
                if (callBack != null)
                {
                    callBack(model);
                }
            }, loadType);
        }

        /// <summary>
        /// A dragon: its config gives the model path.
        /// </summary>
        public void InitMagicDragonRenderView(MagicDragonConfig config, RenderTXView renderTX, Vector3 position, Vector3 scale, Vector3 rotation, CallBack<GameObject> callBack, ELoadType loadType = ELoadType.Default)
        {
            InitRoleRenderView(config.model, renderTX, position, scale, rotation, DEFAULT_TEXTURE_SIZE, callBack, loadType, DEFAULT_CAMERA_SIZE);
        }

        public void SetCameraRolOrthographicSize(float size)
        {
            if (m_renderTX != null && m_renderTX.RenderCamera != null)
            {
                m_renderTX.RenderCamera.orthographic = true;
                m_renderTX.RenderCamera.orthographicSize = size;
            }
        }

        /// <summary>
        /// Plays the animation state of that name on the model.
        /// </summary>
        public void PlayAnimationByClipName(string clipName)
        {
            Animator animator = m_model == null ? null : m_model.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.Play(clipName);
            }
        }

        /// <summary>
        /// The shown model gets the scene's shadow.
        /// </summary>
        public void SetModelShadow()
        {
            if (mGlobalProjectData == null)
            {
                mGlobalProjectData = new GlobalProjectData();
            }
            mGlobalProjectData.model = m_model;
        }

        /// <summary>
        /// Destroys the model shown.
        /// </summary>
        public void Clear()
        {
            if (m_model != null)
            {
                Destroy(m_model);
                m_model = null;
            }
        }
    }
}
