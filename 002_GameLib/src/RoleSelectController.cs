/*
 * Role creation screen that picks one of two non-card role configs and shows that role's model,
 * rendered into a UI image, with a rotate control and a switch effect. The swap button flips
 * isExchange, which selects the config, swaps the button image and reloads the model. Confirm asks
 * the server to create the role and then to choose a country. After that succeeds, player data is
 * loaded if needed, and then either the tutorial path closes this window and starts the guide, or
 * a loading screen opens the main page.
 */
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Config;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.Asset;
using HonorFore.App;
using HonorCore.Time;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore;

namespace GameLib {
    internal class RoleSelectController : AorWindowBase {

        private AorButton m_btnSure;
        private AorButton Btn_ExChangeRole;
        private RenderTXView mRenderImage;
        private RoleModelRenderView mRenderView;

        /// <summary>
        /// Filled in OnStart with the non-card UserIconConfig entries, in GetConfigSidDic order;
        /// OnStart requires exactly two.
        /// </summary>
        private List<UserIconConfig> ConfigArray = new List<UserIconConfig>();

        /// <summary>
        /// Gates voice playback in OnSelectSex; a voice plays only when this is false.
        /// </summary>
        private bool mIsInit = true;

        public GameObject mModelRoot;

        private Transform effectNode;

        private GameObject effectObj;

        private RotateController rotateController;

        private Transform mTran;

        private bool m_bIsRandomName = true;
        private string name;

        /// <summary>
        /// Starts true; the first swap in OnStart flips it to false, so ConfigArray[0] is the role
        /// shown first, with the womanman_02 button image.
        /// </summary>
        private bool isExchange=true;

        private bool mRoleCreated = false;


        /// <summary>
        /// false maps to ConfigArray[0] and true to ConfigArray[1]; both indexes exist only because
        /// OnStart checks that the count is two.
        /// </summary>
        private UserIconConfig curSelectRoleConfig {
            get {
                if(isExchange==false)
                {
                  return ConfigArray[0];
                }
                else
                {
                  return ConfigArray[1];
                }
            }
        }

        /// <summary>
        /// Destroys the render view object this window created, then resets and clears the static
        /// project data, since a static field outlives the window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (mRenderView != null)
            {
                GameObject.Destroy(mRenderView.gameObject);
            }
            mRenderView = null;
            if (RoleModelRenderView.mGlobalProjectData != null)
            {
                RoleModelRenderView.mGlobalProjectData.ResetData();
                RoleModelRenderView.mGlobalProjectData = null;
            }
        }

        public override void OnAwake() {
            base.OnAwake();

            mTran = transform;
            m_btnSure = UIUtils.GetChild<AorButton>(mTran, "Btn_Sure");
            UIUtils.JustAddOneButtonEvent(m_btnSure, OnBtnSureClick);
            Btn_ExChangeRole=mTran.Find("Btn_ExChangeRole").GetComponent<AorButton>();
            mRenderImage = UIUtils.GetChild<RenderTXView>(mTran, "Role/Icon");
            rotateController = mTran.Find("Role/RotateController").GetComponent<RotateController>();
            effectNode = (mTran.Find("Role/Effect")).transform;
        }

        protected override void OnStart() {
            base.OnStart();

            Btn_ExChangeRole.onClick.AddListener(Btn_ExchangeRoleOnClick);
            
            // A second listener on the same button, added after the swap listener, which sends a
            // BI step and plays audio id 111.
            Btn_ExChangeRole.onClick.AddListener(()=>{
                 SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleSelectRole);
                    GameAudioManager.Inst.PlayAudioByID(111);
            });

            long[] roleConfigGetArray = ConfigManager.Instance.GetConfigSidDic<UserIconConfig>();
            for (int i = 0; i < roleConfigGetArray.Length; i++)
            {
                UserIconConfig iconConfig = ConfigManager.Instance.GetConfigFromDic<UserIconConfig>(roleConfigGetArray[i]);
                // Card icons are skipped; only the remaining entries count as selectable roles.
                if (!iconConfig.isCard) 
                    ConfigArray.Add(iconConfig);
            }

            // Any other count, for example three non-card entries, throws here, and the rest of
            // OnStart, including closing the loading screen, never runs.
            if (ConfigArray.Count != 2)
            {
                throw new Exception("角色配置文件错误!");
            }
            Btn_ExchangeRoleOnClick();

            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);

            SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleUI);
        }

        private void Btn_ExchangeRoleOnClick() {
            isExchange =! isExchange;

            Btn_ExChangeRole.GetComponent<AorRawImage>().LoadImage("Texture/RoleSelect/"+(isExchange?"womanman_01":"womanman_02"));

            OnSelectSex();

            RefreshRoleModel();
        }

        private void OnSelectSex()
        {
            // The voice id is looked up for the config selected after the flip; an id of 0 means
            // none, so nothing is stopped or played.
            var iconVoice = UserIconModel.Inst.GetIconVoice(curSelectRoleConfig.id);
            if (iconVoice != 0)
            {
                GameAudioManager.Inst.StopAudioByID(iconVoice);
            }

            iconVoice = UserIconModel.Inst.GetIconVoice(curSelectRoleConfig.id);
            if (mIsInit == false)
            {
                if (iconVoice != 0)
                    GameAudioManager.Inst.PlayAudioByID(iconVoice);
            }
        }


        private void OnBtnSureClick() {

            SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure);

            // The button is locked at once to block repeated submits; each outcome below decides
            // when it unlocks again.
            m_btnSure.interactable = false;
            if (mRoleCreated) {
                LoginInGame();
                return;
            }
            // If CreateRole does not succeed, this timer registration with 3 is what re-enables
            // the button; success removes it.
            TimerManager.AddTimer(3, DelaySetSureBtnInterable, true, false);

            SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_sendCreate);

            // 去服务器创建角色
            string  serverLanguage = PlayerPrefsManager.Instance.GetPlayerPrefSystemLangStr();
            int serverRegion = (int)PlayerPrefsManager.Instance.GetPlayerPrefSystemCountry();
            // Sends the selected config's id and sex as ints, plus the saved system language
            // string and the saved country as the region number.
            GameNetBase.getNet<LoginNet>().CreateRole((int)curSelectRoleConfig.id,(int)curSelectRoleConfig.sex, serverLanguage, serverRegion, (bool state) => {
                if (state)
                {
                    SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_sendCreateSuccess);
                }
                else
                {
                    SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_sendCreateFailed);
                }

                // On success the re-enable timer is removed and the button stays locked unless the
                // country request fails, which unlocks it for a press that asks for the country
                // again; on failure the timer later unlocks it.
                if (state) {
                    TimerManager.RemoveTimer(DelaySetSureBtnInterable);
                    mRoleCreated = true;
                    m_btnSure.interactable = false;
                    LoginInGame();
                }
            });


        }

        /// <summary>
        /// The null check covers a button that has been destroyed, which Unity's == reports as
        /// null.
        /// </summary>
        private void DelaySetSureBtnInterable() {
            if (m_btnSure != null) {
                m_btnSure.interactable = true;
            }
        }

        private void LoginInGame() {
            // 请求选择国家
            GameNetBase.getNet<LoginNet>().SelectCountry((bool state) => {
                    // The first-time flag is saved as 1 whatever the result.
                    PlayerPrefsManager.Instance.SetFirstTime(1);

                    if (state)
                    {
                        SDKHandler.inst.SendBIStep(eBIStep.EnterContryChooseSelectSuccess);
                    }
                    else
                    {
                        SDKHandler.inst.SendBIStep(eBIStep.EnterContryChooseSelectFailed);
                        // A failed country request unlocks the button; with mRoleCreated set, the
                        // next press calls this method again instead of creating another role.
                        DelaySetSureBtnInterable();
                    }

                    if (state) {
                        // If player data is not loaded yet, InitData runs first, and both the
                        // tutorial and main-page paths continue in its callback.
                        if (!PlayerModel.Inst.InitFinish) {
                            new PlayerNetController().InitData(() => {

                                SDKHandler.inst.SendCreateRole();
                                if (Main.Inst.IsShowTeach) {
                                    // On the tutorial path the window closes, and in the close
                                    // callback guideStep is 5 only for the GuideViewCheckExcute
                                    // dispatch before being set to 100.
                                    Close(() => {
                                        // 跳过第一步选择
                                        PlayerModel.Inst.guideStep = 5;
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                                        // 恢复
                                        PlayerModel.Inst.guideStep = 100;
                                    });
                                }
                                else {

                                    // On the main-page path, the loading callback reports 10 and
                                    // then 50 percent before TS_MainPage opens by name.
                                    AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(()=>{
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 10);

                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 50);

                                          ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage.ToString(), true, null);
                                    },ELoadType.Default,100);

                                  
                                }
                               
                            });
                        }
                        else {

                            SDKHandler.inst.SendCreateRole();
                            // With data already loaded, the loading screen is shown first and the
                            // tutorial or main-page choice is made inside its callback, after 10
                            // percent is reported.
                            AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(()=>{
                                 Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 10);
                                if (Main.Inst.IsShowTeach) {
                                    Close(() => {
                                        // 跳过第一步选择
                                        PlayerModel.Inst.guideStep = 5;
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                                        // 恢复
                                        PlayerModel.Inst.guideStep = 100;
                                    });
                                }
                                else {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 50);
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage.ToString(), true, null);
                                }
                            },ELoadType.Default,100);

                          
                        }
                    }
            });
        }



        private void RefreshRoleModel() {
            // The previous model is destroyed before the new one loads.
            if (mModelRoot != null) {
                GameObject.Destroy(mModelRoot);
            }

            // The render prefab is created only once; later swaps reuse mRenderView and go
            // straight to LoadModel.
            if (mRenderView == null) {
                ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (GameObject obj) => {
                    if (obj == null) {
                        return;
                    }
                    // Unity's == reports a destroyed window as null, so a prefab that arrives
                    // after this window is gone is destroyed instead of kept.
                    if (this == null) {
                        GameObject.Destroy(obj);
                        return;
                    }
                    // The position uses the id selected when the prefab finishes loading, so id 2
                    // gives (2000, 0, 0); later swaps do not move it.
                    obj.transform.position = new Vector3(1000 * curSelectRoleConfig.id, 0, 0);
                    obj.transform.localScale = new Vector3(1, 1, 1);
                    mRenderView = obj.GetComponent<RoleModelRenderView>();


                    obj.transform.Find("Plane").gameObject.SetActive(true);
                    LoadModel();
                });
            } else {
                LoadModel();
            }
        }


        private void LoadModel() {
            mRenderView.InitRoleRenderView(UserIconModel.Inst.GetModel(curSelectRoleConfig.id), mRenderImage, Vector3.one, Vector3.one, RoleModelRenderView.ModelType.RoleSelectView, (GameObject go) => {
                mModelRoot = go;
                mRenderView.SetModelShadow();

                // The rotate control is pointed at the new model root, and its rotation is reset
                // for each loaded model.
                rotateController.Inite(mModelRoot.transform, true);
                rotateController.ResetQuaternion();

                // The switch effect is loaded once under effectNode; on later loads the existing
                // object is deactivated and reactivated, which fires its enable logic again.
                if (effectObj == null) {
                    GameUtils.ShowEffectWithCaller("Effect/uiEffect/Juese_qiehuan_Effect/Xuanjuese_qiehuan_Effect", 0, effectNode, this.transform, (GameObject obj) => {
                        if (this == null) {
                            GameObject.Destroy(obj);
                            return;
                        }
                        effectObj = obj;
                    });
                }
                else {
                    effectObj.SetActive(false);
                    effectObj.SetActive(true);
                }
            }, ELoadType.Default, 35.9f);
        }


     
    }
}
