/*
 * Renders a 3D role model into a UI RawImage. A child camera draws into a render texture managed
 * by RenderTXView, and ShowRoleModel clears the camera's roleRoot and loads the role's "uishow"
 * model asynchronously under it. Awake sets the render texture up at 1024x1024. The
 * InitRenderTXView overloads fill in defaults and funnel into one method that acts only on its
 * first call. SetPause switches the camera object on or off.
 */
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Components;
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


namespace GameLib
{
    public class RoleModelView : MonoBehaviour
    {
        #region var
        RenderTXView m_RT;
        Camera cCamera;
        RawImage m_image;
        Transform m_Transform;
        /// <summary>
        /// Set by the first InitRenderTXView call. Because Awake already calls it, later calls with
        /// another size are ignored.
        /// </summary>
        private bool IsInitRender;
        #endregion

        void Awake()
        {
            m_Transform = transform;
            cCamera = m_Transform.Find("Camera").GetComponent<Camera>();
            m_image = m_Transform.Find("RT").GetComponent<RawImage>();
            m_RT = m_Transform.Find("RT").GetComponent<RenderTXView>();
            InitRenderTXView();
        }

        public void InitRenderTXView()
        {
            Vector2 size = new Vector2(1024,1024);
            InitRenderTXView(size);
        }

        public void InitRenderTXView(Vector2 size)
        {
            // Only an exact 1024x1024 target gets 4x antialiasing; for example, 512x512 gets 1.
            var antiAliasing = (size.x == 1024 && size.y == 1024) ? 4 : 1;
            const int depth = 24;
            const TextureWrapMode wrapMode = TextureWrapMode.Clamp;
            const FilterMode filter = FilterMode.Bilinear;
            const int anisoLevel = 2;
            InitRenderTXView(size, antiAliasing, depth, wrapMode, filter, anisoLevel);
        }
        public void InitRenderTXView(Vector2 size, int antiAliasing, int depth, TextureWrapMode wrapMode, FilterMode filter, int anisoLevel)
        {
            if (!IsInitRender)
            {
                m_RT.RenderCamera = cCamera;
                m_RT.InitRender(size, antiAliasing, depth, wrapMode, filter, anisoLevel);
                // Opaque white leaves the rendered texture untinted.
                m_RT.GetComponent<RawImage>().color = new Color(1, 1, 1, 1);
                IsInitRender = true;
            }
        }

        public void SetPause(bool pause)
        {
            // Deactivating the camera's GameObject stops it from rendering while paused.
            cCamera.gameObject.SetActive(!pause);
        }

        #region role view
        /// <summary>
        /// This overload passes showRole and showHorse as false, so roleRoot is cleared and no
        /// model is loaded.
        /// </summary>
        public void OnInitRoleView(RoleData roleData, bool showSoldier)
        {
            ShowRoleModel(roleData.baseConfig,roleData.CurrentSoldierCount,roleData.MaxSoldierCount,false, false);
        }

        public void OnInitRoleView(RoleData roleData)
        {
            ShowRoleModel(roleData.baseConfig, roleData.CurrentSoldierCount, roleData.MaxSoldierCount);
        }

        /// <summary>
        /// With bOnlyShowSoilder true, the call takes the same clear-only path as the overload
        /// above.
        /// </summary>
        public void OnInitRoleView(RoleSimpleData roleData, bool bOnlyShowSoilder = false)
        {
            if (bOnlyShowSoilder == false)
            {
                ShowRoleModel(roleData.baseConfig, roleData.CurrentSoldierCount, roleData.MaxSoldierCount);
            }
            else
            {
                ShowRoleModel(roleData.baseConfig, roleData.CurrentSoldierCount, roleData.MaxSoldierCount, false, false);
            }
        }
        void ShowRoleModel(RoleConfig roleConfig, int curSoilder, int maxSoilder, bool showRole = true, bool showHorse = true, bool showSolder = true)
        {
            // The camera pose is reset on every call so each model is framed the same way.
            cCamera.transform.localPosition = Vector3.one;
            cCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);

            Transform roleParent = m_Transform.Find("Camera/roleRoot");
            // Old models are cleared before the load so only the new one remains under roleRoot.
            UIUtils.ClearChildren(roleParent);
            if (showRole)
            {
                ResourceTool.CreatObj(roleConfig.GetModel("uishow"), (obj) =>
                {
                    // The load callback can arrive after this view or roleRoot has been destroyed.
                    // Unity's overloaded == treats destroyed objects as null, so in that case the
                    // loaded object is destroyed instead of being parented.
                    if (null == this || null == obj || null == roleParent)
                    {
                        Destroy(obj);
                        return;
                    }
                    GameObject roleObj = obj;

                    if (null == roleObj)
                    {
                        return;
                    }
                    roleObj.transform.SetParent(roleParent);
                    roleObj.transform.localPosition = Vector3.zero;
                    roleObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    roleObj.transform.localScale = Vector3.one;

                    Animation anim = roleObj.GetComponent<Animation>();
                    // Idle plays only when the model has a clip by that name.
                    if (anim.GetClip("idle"))
                    {
                        anim.Play("idle");
                    }
                }, default(ELoadType), true);
            }
        }
        #endregion
    }


}
