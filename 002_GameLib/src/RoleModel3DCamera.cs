/*
 * Loads a role's uishow model under the ModelRoot child and keeps it cycling between a show clip
 * and an idle loop. InitRole stores the config and an optional drag target, clears ModelRoot and
 * starts an asynchronous load, and a serial number lets only the newest load take effect. When the
 * model arrives, it gets a shadow, a reset transform and the animation loop. If a rotate transform
 * was given, a RotateController is also wired to turn ModelRoot.
 */
using HonorFore.App;
using UnityEngine;
using HonorFore.Asset;
using HonorFore.Graphics;
using HonorCore.Misc;
using HonorCore.Time;

namespace GameLib {
    internal class RoleModel3DCamera : MonoSwitch {
        Transform mRotateTran;

        Animation m_Animation;

        RoleConfig mRoleConfig;
        public RoleConfig RoleConfig
        {
            get { return mRoleConfig; }
        }

        /// <summary>
        /// Increases with each load; a callback whose captured serial no longer matches belongs to
        /// an outdated request.
        /// </summary>
        int mLoadSerial;

        Transform _ModelRoot;
        public Transform ModelRoot
        {
            get
            {
                return _ModelRoot;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            _ModelRoot = transform.Find("ModelRoot");
        }

        protected override void OnStart()
        {
            base.OnStart();
        }


        public void InitRole(RoleConfig config, Transform mRotate, CallBack callBack = null)
        {
            mRoleConfig = config;
            mRotateTran = mRotate;
            InitRoleModel(config, callBack);
        }

        void InitRoleModel(RoleConfig roleConfig, CallBack callBack)
        {
            // Clearing happens before the load, so the old model disappears right away even if the
            // new load fails.
            UIUtils.ClearChildren(_ModelRoot);
            int loadSerial = ++mLoadSerial;
            var res = roleConfig.GetModel("uishow");
            ResourceTool.CreatObj(res, (obj) =>
            {
                if (null == obj)
                {
                    return;
                }
                // A Unity null check catches a camera destroyed during loading, and the serial a
                // load that a later InitRole superseded; the loaded object is destroyed, but the
                // callback still fires. A failed load returns without calling it.
                if (this == null || loadSerial != mLoadSerial)
                {
                    if (null != callBack)
                    {
                        callBack();
                    }
                    GameObject.Destroy(obj);
                    return;
                }
                AppMain.Instance.GetManager<GraphicsManager>().AddShadow(obj.gameObject);

                obj.transform.SetParent(_ModelRoot.transform);
                obj.transform.localPosition = Vector3.zero;
                // Turns the model by the config's RotationY degrees about the vertical axis.
                obj.transform.localRotation = Quaternion.Euler(new Vector3(0, roleConfig.RotationY, 0));
                obj.transform.localScale = Vector3.one;

                m_Animation = obj.transform.GetComponent<Animation>();
                // Removing both timers before starting keeps a single animation cycle running when
                // a new model replaces an old one.
                TimerManager.RemoveTimer(PlayAnimation);
                TimerManager.RemoveTimer(PlayAnimation_2);
                PlayAnimation();

                if (null != mRotateTran)
                {
                    var uiModelRotation = mRotateTran.GetComponent<RotateController>();
                    if (null == uiModelRotation)
                    {
                        uiModelRotation = mRotateTran.gameObject.AddComponent<RotateController>();
                    }
                    // Dragging rotates ModelRoot rather than the model itself, and ResetQuaternion
                    // zeroes ModelRoot's rotation so each new model starts unrotated.
                    uiModelRotation.Inite(_ModelRoot.transform, true);
                    uiModelRotation.ResetQuaternion();
                }
                if (null != callBack)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// Starts idle_02 and then, if the model has a show clip, plays that instead; Play stops
        /// other clips on the same layer.
        /// </summary>
        void PlayAnimation()
        {
            if (null == m_Animation)
            {
                return;
            }
            m_Animation.Play("idle_02");
            float showLen = 0;
            if (null != m_Animation.GetClip("show"))
            {
                m_Animation.Play("show");
                showLen = m_Animation.GetClip("show").length;
            }
            // The wait matches the full show clip length; with no
            // show clip the wait is 0.
            TimerManager.AddTimer(showLen, PlayAnimation_2);
        }

        /// <summary>
        /// Returns to idle_02 and schedules the next show after 6 seconds, so a 2 s show clip gives
        /// a cycle of 2 s show and then 6 s idle.
        /// </summary>
        void PlayAnimation_2()
        {
            if (null != m_Animation)
            {
                m_Animation.Play("idle_02");
                TimerManager.AddTimer(6f, PlayAnimation);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
