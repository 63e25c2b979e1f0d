/*
 * Drives the VIP window, with a header showing the VIP level, recharge progress and login tips,
 * and two switchable sub-panels for VIP info and recharge. OnStart binds the widgets, reads the
 * start arguments, subscribes to global events and loads the info prefab asynchronously. Its
 * callback builds the two sub-panels and calls Init. m_curTag selects which sub-panel UpdateView
 * shows. OnDestroy removes every subscription OnStart and the load callback added. When recharge
 * and the Tencent coin display are enabled, an SDK query updates the coin label.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using HonorCore.Time;
using HonorCore.Config;
using System;
using HonorCore.Net;
using HonorFore.Asset;
using HonorFore.App;

namespace GameLib
{
    public class VIPView : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        Text mCurrentVIPLV = null;
        Slider mVIPLVProgressBarHandler = null;
        Text mProgressWriting = null;
        Text mRechargeWriting = null;
        Text mBecomeWriting = null;
        AorText mTips1 = null;
        AorText mTips2 = null;

        GameObject m_objInfo;
        GameObject m_objVipInfo;
        RectTransform m_rectMoneyTitle;
        /// <summary>
        /// Created only inside the prefab load callback, like m_kRecharge, so they stay null until
        /// the load finishes.
        /// </summary>
        VipView_Vip m_kVip;
        VipView_Recharge m_kRecharge;

        GameObject m_objTecentCoin;
        AorButton m_btnTecentCoin;
        RectTransform m_rectTecentCoin;
        Text m_txtTecentCoin;
        AorRawImage m_imgVip;

        AorButton mCloseBtn;

        /// <summary>
        /// Defaults to the enum's default value unless the start arguments supply a tag.
        /// </summary>
        VipViewTag m_curTag;

        #region GUI
        protected override void OnStart()
        {
            base.OnStart();
            m_objInfo = UIUtils.GetChild(gameObject, "root/Info");
            mCurrentVIPLV = UIUtils.GetChild<Text>(gameObject, "root/TopBounding/CurrentVIPLV/Writing");
            mVIPLVProgressBarHandler = UIUtils.GetChild<Slider>(gameObject, "root/TopBounding/UpgradeProgressBar");
            mProgressWriting = UIUtils.GetChild<Text>(mVIPLVProgressBarHandler.gameObject, "CountDown");
            mRechargeWriting = UIUtils.GetChild<Text>(gameObject, "root/TopBounding/Description/RechargeWriting");
            mBecomeWriting = UIUtils.GetChild<Text>(gameObject, "root/TopBounding/Description/BecomeWriting");
            mTips1 = UIUtils.GetChild<AorText>(gameObject, "root/TopBounding/Description/Tips1");
            mTips2 = UIUtils.GetChild<AorText>(gameObject, "root/TopBounding/Description/Tips2");
            m_imgVip = UIUtils.GetChild<AorRawImage>(gameObject, "root/TopBounding/CurrentVIPLV");
            m_objTecentCoin = UIUtils.GetChild(gameObject, "root/TecentCoin");
            m_objTecentCoin.SetActive(false);

            mCloseBtn = UIUtils.GetChild<AorButton>(gameObject, "root/Background/closeBtn/close");
            mCloseBtn.onClick.AddListener(OnCloseBtn);

            m_rectMoneyTitle = UIUtils.GetChild(gameObject, "MoneyTitle").GetComponent<RectTransform>();

            #region 参数初始化
            // The first argument is the starting tag. An optional second bool shifts the money
            // title 102 right and 1 up from its current position.
            var arrStartArgs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.VIPView);
            if (arrStartArgs.Length > 0)
            {
                m_curTag = (VipViewTag)arrStartArgs[0];
                if (arrStartArgs.Length > 1)
                {
                    bool bMoneyTitleLeft = (bool)arrStartArgs[1];
                    if (bMoneyTitleLeft)
                    {
                        Vector3 v3Pos = m_rectMoneyTitle.transform.localPosition;
                        m_rectMoneyTitle.transform.localPosition = new Vector3(v3Pos.x + 102, v3Pos.y + 1, v3Pos.z);
                    }
                }
            }
            #endregion

            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshRecharge);
            AppMain.Instance.GlobalEvent.AddEvent(eName.Recharge_MonthCardUpdate, RefreshRecharge);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.VipView_Recharge, GuideRecharge);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnVipLvUpdate, RefreshVIPEvent);


            ResourceTool.CreatObj("TSUprefabs/VIP/VipView_Info", (_objPrefab) =>
            {
                if (null == _objPrefab)
                {
                    return;
                }

                // The window was destroyed while loading, so the loaded instance is discarded
                // instead of being parented.
                if (this == null)
                {
                    UnityEngine.Object.Destroy(_objPrefab);
                    return;
                }

                _objPrefab.transform.SetParent(m_objInfo.transform, false);
                m_objVipInfo = _objPrefab;
                var rawVIP = UIUtils.GetChild(m_objVipInfo, "Vip");
                m_kVip = new VipView_Vip(rawVIP.transform, this);
                var rawRecharge = UIUtils.GetChild(m_objVipInfo, "Recharge");
                m_kRecharge = new VipView_Recharge(rawRecharge, this);

                // This subscription is made only here, and OnDestroy removes it under the same
                // condition.
                if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
                {
                    Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
                    SDKHandler.inst.SendSDKMsg("selectMoney");
                }
                Init();
            }, ELoadType.Default, true);
        }

        void Init()
        {
            m_kVip.Init();
            UpdateView();
            RefreshSelfVIPInfo();

            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                UpdateTecentInfo();
            }
            else
            {
                m_objTecentCoin.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the coin bar with the player's stored coin value. One frame later it sets the coin
        /// image width to the label width plus 40.
        /// </summary>
        void UpdateTecentInfo()
        {
            m_objTecentCoin.SetActive(true);
            m_btnTecentCoin = UIUtils.GetChild<AorButton>(gameObject, "root/TecentCoin/RechargeBtn");
            m_btnTecentCoin.onClick.AddListener(() =>
            {
                SDKHandler.inst.SendSDKMsg("buyTencent");
            });
            m_txtTecentCoin = UIUtils.GetChild<Text>(gameObject, "root/TecentCoin/Txt_Coin");
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());
            m_rectTecentCoin = UIUtils.GetChild(gameObject, "root/TecentCoin/Img_Coin").GetComponent<RectTransform>();
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40,
                    m_rectTecentCoin.sizeDelta.y);
            });
        }

        void RefreshEvent(params object[] _Args)
        {
            RefreshSelfVIPInfo();
        }

        void RefreshVIPEvent(params object[] _Args)
        {
            m_kVip.Init();
        }

        void RefreshRecharge(params object[] _Args)
        {
            m_kRecharge.Init();
        }

        void GuideRecharge(params object[] _Args)
        {
            if (m_curTag == VipViewTag.Vip)
            {
                m_curTag = VipViewTag.Recharge;
                UpdateView();
            }
        }

        /// <summary>
        /// Ignores null or empty arguments; otherwise args[0] must be the coin string from the SDK.
        /// </summary>
        void OnGetTencentQSuccess(params object[] args)
        {
            if (args == null || (args != null && args.Length == 0))
                return;

            string strCoin = (string)args[0];
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", strCoin);
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40,
                m_rectTecentCoin.sizeDelta.y);
            });
        }

        /// <summary>
        /// Progress is on a 0–100 scale: 300 recharged of 1000 needed gives 30, "300/1000", and 700
        /// followed by the rmb text. At max level the bar shows 100 and "Max", and both
        /// descriptions are blank.
        /// </summary>
        public void RefreshSelfVIPInfo()
        {
            int iLV = PlayerModel.Inst.VipLv;
            int iCurRecharge = VIPModel.Inst.HasRechargeIngot;
            int iNeed = VIPModel.Inst.GetNextBaseConfig().NeedIngot;
            int maxVipLV = VIPModel.Inst.MaxVIPLV;

            bool isMax = iLV >= maxVipLV;

            mCurrentVIPLV.text = string.Format("VIP{0}", iLV);
            mVIPLVProgressBarHandler.value = isMax ? 100.0f : (float)iCurRecharge / (float)iNeed * 100.0f;
            mProgressWriting.text = isMax ? "Max" : iCurRecharge + "/" + iNeed;
            mRechargeWriting.text = isMax ? "" : iNeed - iCurRecharge + Lang.get("rmb");
            mBecomeWriting.text = isMax ? "" : string.Format("VIP{0}", iLV + 1);
            int count = ConfigManager.Instance.GetConfigCount<AutoAddExpConfig>();
            // The consecutive-day count is clamped to the number of AutoAddExpConfig entries, and
            // the next day is clamped the same way. With 7 entries, day 3 looks up key 4, while
            // day 9 clamps to 7 and looks up key 7.
            int day = PlayerModel.Inst.continuouDay > count ? count : PlayerModel.Inst.continuouDay;
            long nextDay = day + 1 > count ? day : day + 1;
            int next = ConfigManager.Instance.GetConfigFromDic<AutoAddExpConfig>(nextDay).countLimit;
            mTips1.text = Lang.get("Vip_Tip23", next);
            mTips2.text = Lang.get("Vip_Tip20", PlayerModel.Inst.continuouDay);
        }

        /// <summary>
        /// Only the switch back from Recharge to Vip is handled locally. From Vip, the recharge
        /// guide is asked to open instead.
        /// </summary>
        public void ChangeTag()
        {
            if (m_curTag == VipViewTag.Recharge)
            {
                m_curTag = VipViewTag.Vip;
                UpdateView();
            }
            else
            {
                FunctionGuide.Instance.GuideRecharge(false, ELoadType.Default, true);
            }
        }

        /// <summary>
        /// Exactly one sub-panel is visible; any tag other than Recharge shows the VIP panel.
        /// </summary>
        void UpdateView()
        {
            if (m_curTag == VipViewTag.Recharge)
            {
                m_kRecharge.Show();
                m_kVip.Hide();
            }
            else
            {
                m_kRecharge.Hide();
                m_kVip.Show();
            }
        }

        void OnCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.VIPView);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshRecharge);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Recharge_MonthCardUpdate, RefreshRecharge);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.VipView_Recharge, GuideRecharge);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnVipLvUpdate, RefreshVIPEvent);

            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
            }
        }
        #endregion
    }
}
