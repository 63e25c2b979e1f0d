/*
 * Window for the magic dragon's crystals. It shows the owned crystals in slots, the crystal
 * currently hatching with a live countdown, and a 3D scene with the player's dragon model behind
 * the UI. Clicking a slot sends a set request, and clicking the current crystal claims its award
 * once the countdown ends. The window redraws through RefreshUI whenever CrystalManager raises its
 * add or change event. RefreshUI runs right away, while the dragon model is placed only after the
 * scene has loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using HonorFore.GUI.AorUI.layout;
using HonorFore.Scene;
using HonorFore.App;
using HonorCore.Misc;
using HonorCore.Config;
using HonorCore.Net;
using UnityEngine.UI;
using HonorFore.Graphics.FastShadowProjector;
using HonorFore.Audio;
using HonorCore.Net.Erl;
using HonorFore.Asset;
using HonorFore.Graphics;

namespace GameLib
{
    public class MagicDragonCrystalWindow : AorWindowBase
    {

        private CrystalItem[] m_ItemList;
        private CrystalItem m_CurrentCrystal;
        private AorText m_TimerLabel;
        private AorText m_Text;
        private AorButton m_CloseBtn;

        private Coroutine m_Timer;
        private CrystalInfo m_CurrentInfo;
        private bool m_IsSound;

        private MagicDragonData m_MgicDragonData;
        private Transform mEffect;
        private Transform mAddEffect;

        public static void OpenWindow()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonCrystalWindow, ELoadType.Default);
        }
        public override void OnAwake()
        {
            base.OnAwake();
            // Every CrystalItem under the crystal panel becomes a slot, so their count fixes how
            // many crystals can be shown.
            m_ItemList = this.transform.Find("root/CrystalPanel").GetComponentsInChildren<CrystalItem>();
            m_CurrentCrystal = this.transform.Find("root/CountdownPanel/crystalItem").GetComponent<CrystalItem>();
            m_TimerLabel = this.transform.Find("root/CountdownPanel/timeText").GetComponent<AorText>();
            m_Text = this.transform.Find("root/CountdownPanel/Text").GetComponent<AorText>();
            mEffect = this.transform.Find("root/CountdownPanel/effect");
            mAddEffect = this.transform.Find("root/CountdownPanel/crystalItem/iconPoint/effect");
            m_CloseBtn = this.transform.Find("root/closeBtn").GetComponent<AorButton>();
            m_CloseBtn.onClick.AddListener(CloseWindow);

            // These listeners must be removed in OnDestroy, or the manager singleton would keep
            // calling into a destroyed window.
            CrystalManager.Instance.CrystalEvent.AddEvent(CyrstalEnum.AllCrystal_Add, CrystalEvent);
            CrystalManager.Instance.CrystalEvent.AddEvent(CyrstalEnum.AllCrystal_Change, CrystalEvent);
        }
        protected override void OnStart()
        {
            base.OnStart();
            // The dragon is placed only from the scene-loaded callback, because OnShowRole looks
            // up the scene's point transform.
            InitBackGroundModel(() =>
            {
                OnShowRole();
            });
            //最后刷新UI
            RefreshUI();
        }
        private SceneManager sceneManager;
        /// scene
        private GameScene sameScene;
        public Camera mCamera;
        public float oldField;

        /// <summary>
        /// Loads the crystal scene and sets up shadows. It keeps the scene so OnDestroy can remove
        /// it, then takes the scene camera, records its original field of view and adds a
        /// resolution adjuster.
        /// </summary>
        void InitBackGroundModel(CallBack callBack)
        {
            sceneManager = AppMain.Instance.GetManager<SceneManager>();
            /// 场景
            sceneManager.EnterScene("Scenes/molong/mojingfuhua_scene_combined", (GameScene sc) =>
            {
                AddShadow();
                sameScene = sc;
                mCamera = sc.sceneRoot.transform.Find("LookAt/molong2 Camera").GetComponent<Camera>();
                oldField = mCamera.GetComponent<Camera>().fieldOfView;
                mCamera.gameObject.AddComponent<CameraResolutionAdjust>();
                if (callBack != null)
                {
                    callBack.Invoke();
                }
            }, ELoadType.Default, true);
        }
        private bool m_inited = false;
        private long mDragonSid;
        private float tempfield;
        /// <summary>
        /// Picks the dragon to show: the one from the PvP formation lookup, or else the first
        /// dragon in the player's list. With no dragon the sid stays 0 and nothing is shown.
        /// m_inited is set before the asynchronous load starts, so later calls return early.
        /// </summary>
        public void OnShowRole()
        {
            if (m_inited == true)
            {
                return;
            }

            long mMDSid = 0;
            if (!FormationManager.Instance.GetPossessMagicDragonInFormationInPvp(out mMDSid))
            {
                List<MagicDragonData> list = MagicDragonModel.Instance.mDragonList;
                if(list.Count > 0)
                {
                    mMDSid = list[0].mSid;
                }
            }
            if (mMDSid != 0)
            {
                if (mDragonSid == 0 || mDragonSid != mMDSid)
                {
                    MagicDragonConfig magicDragonConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(mMDSid);
                    Transform tran = sameScene.sceneRoot.transform.Find("point");
                    m_inited = true;
                    InitRoleModel(tran, magicDragonConfig, null);
                }

            }
        }
        private GameObject mRole;
        private ModelView modelView;
        private RotateController _RotateController;

        /// <summary>
        /// Destroys any earlier model, then asynchronously loads the config's model path. The new
        /// model is parented at the given transform with zero position and unit scale, gets a
        /// shadow and starts its idle animation.
        /// </summary>
        public void InitRoleModel(Transform tra, MagicDragonConfig magicDragonConfig, CallBack callBack)
        {
            /// 删除旧model
            if (mRole != null)
            {
                Destroy(mRole);
            }

            /// 从MagicDragonConfig中得到model路径
            string resPath = magicDragonConfig.model;

            /// 拿到这个model
            ResourceTool.CreatObj(resPath, (obj) =>
            {
                /// 删除工作
                if (null == obj)
                    return;
                // Unity's overloaded null check is true once this window has been destroyed before
                // loading finished. The loaded object is then destroyed instead of being attached.
                if (null == this)
                {
                    if (null != callBack) callBack();
                    Destroy(obj);
                    return;
                }
                /// 加载相应model
                AppMain.Instance.GetManager<GraphicsManager>().AddShadow(obj.gameObject);
                obj.transform.SetParent(tra);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                mRole = obj;
                // A ModelView is added if the prefab lacks one, so the idle animation can always
                // be played through it.
                modelView = obj.GetComponent<ModelView>();
                if (modelView == null)
                {
                    modelView = obj.AddComponent<ModelView>();
                }
                Animator anim = obj.GetComponentInChildren<Animator>();
                modelView.ModelAnimator = anim;
                modelView.CrossFadeAnim("idle", 0, WrapMode.Default, 1.0f, 0f);

            }, ELoadType.Default, true);
        }

        /// <summary>
        /// 给地面添加shadow
        /// </summary>
        void AddShadow()
        {
            AppMain.Instance.GetManager<GraphicsManager>().shadowMgr.GlobalShadowType = HonorFore.Graphics.FastShadowProjector.GlobalProjectorManager.ShadowType.DEPTH_SHADOW;
            AppMain.Instance.GetManager<GraphicsManager>().ShadowResolution = GlobalProjectorManager.ShadowResolutions.Middle;
        }

        /// <summary>
        /// 显示UI
        /// </summary>
        private void RefreshUI()
        {
            List<CrystalInfo> list = CrystalManager.Instance.AllCrystal;
            // Slots beyond the number of crystals get null data. Every slot gets SetCrystal as its
            // click handler again on each refresh.
            for (int i = 0; i < m_ItemList.Length; i++)
            {
                if (i < list.Count)
                {
                    m_ItemList[i].Data = list[i];
                }
                else
                {
                    m_ItemList[i].Data = null;
                }
                m_ItemList[i].SetBtnClick(SetCrystal);
            }

            m_CurrentInfo = CrystalManager.Instance.GetCurrentCrystal;

            m_CurrentCrystal.Data = m_CurrentInfo;
            m_CurrentCrystal.SetBtnClick(GetCrystalAward);

            // Only one of the two effects stays visible: the circle effect while a crystal is
            // hatching, or the glow on the empty current slot otherwise.
            if (m_CurrentInfo != null)
            {
                PlayEffect();
                mAddEffect.gameObject.SetActive(false);
            }
            else
            {
                PlayEffect2();
                mEffect.gameObject.SetActive(false);
            }
            // UpdateTimer runs once right away so the label is correct before the first tick. The
            // timer and looping sound 10011 start only while time remains.
            UpdateTimer();
            if (m_CurrentInfo != null && m_CurrentInfo.GetCountdown() > 0)
            {
                StartTimer();
                GameAudioManager.Inst.PlayAudioByID(10011, true);
                m_IsSound = true;
            }
        }
        /// <summary>
        /// The effect is loaded once as a child of mEffect and activated in the load callback.
        /// Later calls switch the object off and on to restart it.
        /// </summary>
        private void PlayEffect()
        {

            if (mEffect.childCount == 0)
            {
                ResourceTool.CreatObj("Effect/uiEffect/UI_mojing_effect/UI_mojing_fazheng_effect", (obj) =>
                {
                    obj.transform.SetParent(mEffect, false);
                    obj.AddComponent<ParticleHideController>();
                    mEffect.gameObject.SetActive(true);
                }, ELoadType.Default, true);
            }
            else
            {
                mEffect.gameObject.SetActive(false);
                mEffect.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Same pattern as PlayEffect, applied to the glow on the empty current slot.
        /// </summary>
        private void PlayEffect2()
        {
            if (mAddEffect.childCount == 0)
            {
                ResourceTool.CreatObj("Effect/uiEffect/UI_mojing_effect/UI_mojing_huxiguang_effect", (obj) =>
                {
                    obj.transform.SetParent(mAddEffect, false);
                    obj.AddComponent<ParticleHideController>();
                    mAddEffect.gameObject.SetActive(true);
                }, ELoadType.Default, true);
            }
            else
            {
                mAddEffect.gameObject.SetActive(false);
                mAddEffect.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// 停止音效
        /// </summary>
        private void StopSound()
        {
            // Sound 10011 is stopped only if this window started it.
            if (m_IsSound)
            {
                GameAudioManager.Inst.StopAudioByID(10011, true);
            }
        }
        /// <summary>
        /// 事件
        /// </summary>
        private void CrystalEvent(params object[] objs)
        {
            RefreshUI();
        }
        /// <summary>
        /// 更新倒计时
        /// </summary>
        private void UpdateTimer()
        {
            // With no current crystal the plain text shows the Team_38 string. When the countdown
            // has run out it shows Team_39 and stops the timer; the award can be claimed only in
            // that state.
            if (m_CurrentInfo == null)
            {
                m_Text.gameObject.SetActive(true);
                m_TimerLabel.gameObject.SetActive(false);
                m_Text.text = Lang.get("Team_38");
                StopSound();
                return;
            }
            long countdown = m_CurrentInfo.GetCountdown();
            if (countdown <= 0)
            {
                m_Text.gameObject.SetActive(true);
                m_TimerLabel.gameObject.SetActive(false);
                m_Text.text = Lang.get("Team_39");
                StopSound();
                EndTimer();
                return;
            }
            m_TimerLabel.gameObject.SetActive(true);
            m_Text.gameObject.SetActive(false);
            m_TimerLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(countdown);
        }
        /// <summary>
        /// Ticks once a second until EndTimer stops it. UpdateTimer itself calls EndTimer when the
        /// countdown reaches zero.
        /// </summary>
        IEnumerator TimerCoroutine()
        {
            while (true)
            {
                UpdateTimer();
                yield return new WaitForSeconds(1.0f);
            }
        }
        /// <summary>
        /// 开始计时
        /// </summary>
        private void StartTimer()
        {
            // Stopping any running coroutine first keeps a second refresh from running two timers
            // at once.
            EndTimer();
            m_Timer = StartCoroutine(TimerCoroutine());
        }
        /// <summary>
        /// 结束计时
        /// </summary>
        private void EndTimer()
        {
            if (m_Timer != null)
            {
                StopCoroutine(m_Timer);
                m_Timer = null;
            }
        }
        /// <summary>
        /// Only one crystal may hatch at a time, so while a current crystal exists the click is
        /// ignored. No callback is passed; the window redraws through CrystalManager's events.
        /// </summary>
        public void SetCrystal(CrystalInfo info)
        {
            if (m_CurrentInfo != null)
            {
                return;
            }
            GameNetBase.getNet<CrystalNet>().SetCrystal(info.CrystalSid);
        }
        public void GetCrystalAward(CrystalInfo info)
        {
            // A claim is sent only once the countdown has reached zero. The crystal's stored time
            // goes out as start_time, and sound 10009 plays after a successful reply.
            if (info.GetCountdown() > 0)
            {
                return;
            }
            GameNetBase.getNet<CrystalNet>().GetCrystalAward(info.Countdown, () =>
            {
                GameAudioManager.Inst.PlayAudioByID(10009);
            });
        }

        /// 关闭窗口
        public void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonCrystalWindow);
        }
        /// <summary>
        /// Stops the looping sound, removes the loaded scene and unhooks both CrystalManager
        /// events.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopSound();
            if (sceneManager != null)
            {
                sceneManager.RemoveScene(sameScene);
            }

            CrystalManager.Instance.CrystalEvent.RemoveEvent(CyrstalEnum.AllCrystal_Add, CrystalEvent);
            CrystalManager.Instance.CrystalEvent.RemoveEvent(CyrstalEnum.AllCrystal_Change, CrystalEvent);
        }
    }
}
