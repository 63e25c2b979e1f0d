/*
 * Player profile window. It shows the avatar icon, a 3D role model rendered into a UI image, the
 * official rank name with its icon and effect, the VIP level and the country. It also opens the
 * related settings, rank, VIP, country, info-change and honor windows. OnAwake finds the child
 * objects by path and wires the buttons. OnStart builds the lord sub-view, subscribes to the
 * official, icon and country update events, and fills the display. OnDestroy removes those
 * subscriptions and destroys the separately created role model object. Assets such as the rank
 * effect and the role model prefab load asynchronously, and their callbacks discard the loaded
 * object if the window is already gone.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HonorCore.Misc;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;
using HonorCore.Enent;
using UnityEngine.Events;
using HonorFore.Asset;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    class PlayerInfoWindow : AorWindowBase
    {
        // ui组件——实际组件没有，通过lord的GameObject实例化PlayerInfoView_Lord再获取的
        //view对象
        PlayerInfoView_Lord m_kLord;
        // ui组件
        GameObject objLord;
        AorRawImage m_imgRole;
        RenderTXView _roleImage;
        AorRawImage iconImage;

        Text txtVip;
        AorButton btnVip;

        AorButton m_btnFeatHelp;
        RectTransform m_rectFeatDesc;

        AorButton m_btnExpHelp;
        AorButton m_btnExpDescHide;

        AorButton btnChangeInfo;
        AorButton m_btnChangeCountry;
        AorImage m_countryIcon;
        AorText mHonour;

        AorRawImage mHonorIcon;
        AorButton mBtn_Honour;
        RectTransform m_rectExpDesc;
        Text m_txtExpDesc;

        AorButton btnSetting;
        AorButton btnRank;
        AorButton btnGM;

        // ui组件
        AorButton m_btnHide;

        PlayerModel m_kModel;

        /// <summary>
        /// Red point badge on the honor button, set up for the official salary type in UpdateView.
        /// </summary>
        RedPointPref mRedPointPref;     // 红点

        /// <summary>
        /// All official rank configs, copied from the model's dictionary values in Init and
        /// searched by RefreshSelfOffcialIndex.
        /// </summary>
        List<OfficialConfig> mAllOffical;
        /// <summary>
        /// Config for the player's current official level, used for the honor icon and for choosing
        /// the effect child to show.
        /// </summary>
        OfficialConfig mCurConfig;
        Transform mEffectRoot;

        ModelView modelView;

        /// <summary>
        /// Render view on the instantiated role model prefab. It stays null until the first
        /// asynchronous load completes and is destroyed in OnDestroy.
        /// </summary>
        RoleModelRenderView view;

        Transform mRotate;

        public override void OnAwake()
        {
            base.OnAwake();
            // The avatar is loaded here from the current IconId, and UpdateIcon reloads it
            // whenever the icon changes.
            iconImage = transform.Find("Window#/Lord/Head/icon").GetComponent<AorRawImage>();
            iconImage.LoadImage(UserIconModel.Inst.GetIcon(PlayerModel.Inst.IconId), null);

            mHonour = UIUtils.GetChild<AorText>(gameObject, "Window#/Lord/Honour/Text");
            mHonorIcon = UIUtils.GetChild<AorRawImage>(gameObject, "Window#/Lord/Honour/Btn_Honour");
            mBtn_Honour = UIUtils.GetChild<AorButton>(gameObject, "Window#/Lord/Honour/Btn_Honour");
            _roleImage = UIUtils.GetChild<RenderTXView>(gameObject, "Window#/Left/Card/Icon");

            mEffectRoot = UIUtils.GetChild(transform, "Window#/Lord/Honour/Btn_Honour/RedPointPref/Tip");

            m_btnExpHelp = UIUtils.GetChild<AorButton>(gameObject, "Window#/Lord/Info/Sld_Exp/Btn_ExpHelp");
            m_btnExpHelp.onClick.AddListener(OnBtnExpHelpClick);

            // The whole ExpDesc overlay acts as a button, so a click anywhere on it hides it
            // again.
            m_btnExpDescHide = UIUtils.GetChild<AorButton>(gameObject, "ExpDesc");
            m_btnExpDescHide.onClick.AddListener(OnBtnExpHideClick);

            m_btnChangeCountry = UIUtils.GetChild<AorButton>(gameObject, "Window#/Lord/Info/countryIcon");
            m_btnChangeCountry.onClick.AddListener(_OpenChangeCountryWindow);

            m_countryIcon = UIUtils.GetChild<AorImage>(gameObject, "Window#/Lord/Info/countryIcon");

            m_txtExpDesc = UIUtils.GetChild<Text>(m_btnExpDescHide.gameObject, "Bg/Text");
            m_rectExpDesc = UIUtils.GetChild(m_btnExpDescHide.gameObject, "Bg").GetComponent<RectTransform>();    

            m_btnHide = UIUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn");
            UIUtils.JustAddOneButtonEvent(m_btnHide, CloseWindow);

            objLord = UIUtils.GetChild(gameObject, "Window#/Lord");

            mRedPointPref = UIUtils.GetChild<RedPointPref>(transform, "Window#/Lord/Honour/Btn_Honour/RedPointPref");

            m_kModel = PlayerModel.Inst;

            txtVip = UIUtils.GetChild<Text>(gameObject, "Window#/Lord/BtnPanel/Btn_Vip/Txt_Vip");
            btnVip = UIUtils.GetChild<AorButton>(gameObject, "Window#/Lord/BtnPanel/Btn_Vip");
            btnVip.onClick.AddListener(OnBtnVipClick);

            btnRank = UIUtils.GetChild<AorButton>(gameObject, "Window#/Lord/BtnPanel/Btn_RankList");
            btnRank.onClick.AddListener(OnRankListBtn);

            btnSetting = transform.Find("Window#/Lord/BtnPanel/Btn_Setting").GetComponent<AorButton>();
            btnSetting.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MainViewSettingWindow);
            });

            btnChangeInfo = UIUtils.GetChild<AorButton>(gameObject, "Window#/Lord/Head");
            btnChangeInfo.onClick.AddListener(_OpenChangeInfoWindow);

            btnGM = UIUtils.GetChild<AorButton>(gameObject, "Window#/Lord/BtnPanel/Btn_GM");
            btnGM.onClick.AddListener(() =>
            {
                Debug.LogWarning("游戏客服按钮，目前没有功能");
            });
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Must be created before Init, which calls m_kLord.ShowView.
            m_kLord = new PlayerInfoView_Lord(objLord);            

            // These three handlers are removed again in OnDestroy, and the listeners must match
            // for the removal to work.
            AppMain.Instance.GlobalEvent.AddEvent(eName.PlayerOfficial_Update, OnReceiveOfficialUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnIconUpdate, UpdateIcon);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnCountryUpdate, UpdateCountry);

            mBtn_Honour.onClick.AddListener(JumpHonor);
            Init();


        }

        void Init()
        {
            // The list order follows the dictionary's enumeration order, which decides the
            // fallback entry at index 0.
            mAllOffical = new List<OfficialConfig>(OfficialModel.Instance.BaseDataDic.Values);
            RefreshSelfOffcialIndex();
            UpdateView();
            m_kLord.ShowView();
        }

        void UpdateView()
        {
            m_txtExpDesc.text = Lang.getLang("ExpDesc");
            mHonour.text = OfficialModel.Instance.GetName(m_kModel.OfficialLv);
            RefreshSelfOffcialIndex();
            mHonorIcon.LoadImage(mCurConfig.icon, null);
            // Takes the last character of the icon name as the name of the effect child to enable.
            // For example, an icon named "rank_3" enables the child "3".
            string index = mCurConfig.icon.Substring(mCurConfig.icon.Length-1,1);

            ResourceTool.CreatObj("Effect/uiEffect/rongyao_dengji/rongyao_dengji_Effect", (obj) => {
                // Unity's overloaded == reports a destroyed window as null, so an effect that
                // arrives after the window closed is destroyed instead of being parented.
                if(this == null)
                {
                    UnityEngine.Object.Destroy(obj);
                    return;
                }
                obj.transform.SetParent(mEffectRoot, false);
                obj.transform.Find(index).gameObject.SetActive(true);
            });

            txtVip.text = Lang.@get("PlayerInfoWindow_VIP",m_kModel.VipLv);
            mRedPointPref.Init(RedPointType.Official_Salary);

            UpdateIcon();
            UpdateCountry();
        }

        void JumpHonor()
        {
            string limitName;
            int limitLevel;
            BuildingAreaItemData knightGloryBuilding = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(BuildingSID.KnightGlory);
            // The honor window only opens if the KnightGlory area is empty or its building passes
            // IsCanUnlock. Otherwise a floating message shows the prerequisite building name and
            // level filled in by that call, and the player stays in this window.
            if (!knightGloryBuilding.IsEmptyArea() && !knightGloryBuilding.BuildingItemData.IsCanUnlock(out limitName, out limitLevel))
            {
                string content = Lang.@get("BuildingUpgrade_PreBuildingRequest", limitName, limitLevel);
                PopViewManager.Instance.ShowFloatView(content, 0.5f, 0, false);
                return;
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.PlayerInfoWindow);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.KnightGloryWindow);
        }

        /// <summary>
        /// The params signature lets the same method serve as a global event handler and as a
        /// direct call from UpdateView. It reloads both the 3D role model and the 2D avatar.
        /// </summary>
        void UpdateIcon(params object[] args)
        {
            RoleConfig roleConfig = UserIconModel.Inst.RoleConfig(PlayerModel.Inst.IconId);
            _InitRoleModelPrefab(roleConfig, (obj) =>
            {
            });
            iconImage.LoadImage(UserIconModel.Inst.GetIcon(PlayerModel.Inst.IconId), null);
        }

        void UpdateCountry(params object[] args)
        {
            CountryModel.Inst.LoadCountry(m_countryIcon, PlayerModel.Inst.Country);
        }

        void _InitRoleModelPrefab(RoleConfig config, CallBack<GameObject> callBack)
        {
            // Only the first entry of size_x_y_z is read, giving a uniform scale on all three
            // axes.
            Vector3 scale = Vector3.one * config.size_x_y_z[0];

            // The first call instantiates the prefab asynchronously and stores its view. Later
            // calls reuse that view and only re-initialize it with the new config.
            if (view == null)
            {                
                ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (obj) => {
                    // If the window was destroyed while the prefab loaded, the instance is
                    // discarded so no orphaned model remains.
                    if(this == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.position = new Vector3(0, 1000, 0);
                    obj.transform.localScale = Vector3.one;

                    view = obj.GetComponent<RoleModelRenderView>();
                    view.InitRoleRenderView(config, _roleImage, Vector3.zero, scale, callBack, ELoadType.Default, 35.9f);

                });
            }
            else
            {
                view.InitRoleRenderView(config, _roleImage, Vector3.zero, scale, callBack, ELoadType.Default, 35.9f);
            }
        }

        /// <summary>
        /// Only the rank name is refreshed here; the honor icon and effect set in UpdateView are
        /// left unchanged.
        /// </summary>
        void OnReceiveOfficialUpdate(params object[] args)
        {
            mHonour.text = OfficialModel.Instance.GetName(m_kModel.OfficialLv);
        }

        private void OnBtnVipClick()
        {
            FunctionGuide.Instance.GuideVIP();
        }

        void OnBtnExpHelpClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            m_btnExpDescHide.gameObject.SetActive(true);

            // The resize waits one frame so the text's RectTransform has its laid-out height. The
            // background then becomes that height plus 85; for example, text of 120 gives 205.
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectExpDesc.sizeDelta = new Vector2(m_rectExpDesc.sizeDelta.x, m_txtExpDesc.GetComponent<RectTransform>().sizeDelta.y + 85.0f);
            });
        }

        void OnBtnExpHideClick()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            m_btnExpDescHide.gameObject.SetActive(false);
        }

        void _OpenChangeInfoWindow()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChangePlayerInfoWindow);
        }
        void _OpenChangeCountryWindow()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChangePlayerCountryWindow);
        }
        void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.PlayerInfoWindow);
        }

        void OnRankListBtn()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.RankListWindow);
        }
        /// <summary>
        /// Linear search for the config whose id equals the player's official level. mCurConfig is
        /// not cleared first, so a failed search keeps the previous match.
        /// </summary>
        void RefreshSelfOffcialIndex()
        {
            for (int i = 0; i < mAllOffical.Count; i++)
            {
                if (mAllOffical[i].id == PlayerModel.Inst.OfficialLv)
                {
                    mCurConfig = mAllOffical[i];
                    break;
                }
            }
            // With no match and no earlier config, it falls back to the first entry. An empty
            // config list would make this index throw.
            if (mCurConfig == null)
            {
                mCurConfig = mAllOffical[0];
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_kLord.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.PlayerOfficial_Update, OnReceiveOfficialUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnIconUpdate, UpdateIcon);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnCountryUpdate, UpdateCountry);

            // The role model was instantiated without being parented under this window, so it has
            // to be destroyed explicitly.
            if (view != null)
            {
                UnityEngine.Object.Destroy(view.gameObject);
            }
        }

    }

}
