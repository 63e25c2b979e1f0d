/*
 * Runs a technology detail panel whose widgets are found by path under the root object passed in.
 * The constructor also wires the button clicks and starts an async load of a cost-row prefab. The
 * load callback makes two precondition rows from that prefab, and the resource cost rows are made
 * from it later. UpdateData shows one technology and stores its sid and level, then
 * UpdateUpgradeState picks a section. It shows the "Upgrade" section when the model's current
 * upgrade id equals that sid, and otherwise the "Free" section with costs and preconditions.
 * UpdateTime refreshes the countdown, progress bar and gold cost, and every request goes through
 * the shared TechnologyModel singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 科技界面
    /// </summary>
    public class TechnologyView_Info
    {

        #region 成员变量

        /// <summary>
        /// Root of the panel; UpdateData activates it and the close button deactivates it.
        /// </summary>
        private GameObject m_objWgt;                //界面对象

        private Text m_txtDesc;                     //科技描述 
        private AorText titleName;                   //科技名称
        private AorText text_lv;                     //科技等级

        private GameObject m_objMaxLevel;           //已满级界面对象    

        #region 升级消耗道具界面
        private GameObject m_objFree;               //升级消耗道具界面
        private AorButton m_btnUpgradeNow_Free;     //立即升级按钮(消耗道具升级界面)
        private Text m_txtUpgradeNow_Free;          //需要金币升级立即数量(消耗道具升级界面)
        private AorButton m_btnUpgrade;             //升级按钮
        private Text m_txtUpgate_Time;              //升级时间(消耗道具升级界面)
        #endregion


        #region 升级界面
        private GameObject m_objUpgrading;          //升级界面对象
        private AorButton Btn_UpgradeImmediate;   //升级界面中立即升级按钮
        private Text m_btnUpgradeNow_NotFreeBtnWriting;//升级界面中立即升级按钮文本
        private AorButton m_btnUpgradeNow_ItemSpeed;
        private AorText text_itemSpeed;
        private Text m_txtUpgradeNow_NotFree;       //需要金币升级立即数量(升级界面)
        private AorButton m_btnCancel;              //取消升级按钮
        private Slider m_sldProgress;               //升级时间进度条
        private Text m_txtCurTime;                  //倒计时文本
        #endregion

        private AorButton m_btnHide;                //隐藏界面按钮

        #endregion


        #region 成员变量

        private TechnologyModel m_kModel;           //科技模型类
        /// <summary>
        /// Sid and level are set only in UpdateData; every cost lookup and upgrade request below
        /// reads them.
        /// </summary>
        private long m_nSid;                        //科技Sid
        private int m_nLv;                          //科技当前等级
        private Transform conditionGrid;
        private Transform costResGrid;
        /// <summary>
        /// These two rows are created under conditionGrid in the prefab load callback and stay null
        /// until it runs, so UpdateData and UpdateTime need that callback to have finished first.
        /// </summary>
        private ResCostItem idleQueueItem;
        private ResCostItem needLvCostItem;
        /// <summary>
        /// Kept inactive; rows are added from it with UIUtils.AddChild and each row is activated on
        /// its own.
        /// </summary>
        private GameObject m_objTempCostFab;            //资源道具模板预制
        /// <summary>
        /// Pool of resource cost rows, grown on demand in UpgradeRes and reused; surplus rows are
        /// hidden, not removed.
        /// </summary>
        private List<ResCostItem> m_kCostList = new List<ResCostItem>();

        private AorRawImage icon;
        #endregion

        private MonoSwitch mMono;
        /// <summary>
        /// Every child path looked up here must exist under obj for the fields to be filled.
        /// </summary>
        public TechnologyView_Info(GameObject obj, MonoSwitch momo)
        {
            mMono = momo;
            m_objWgt = obj;
            m_kModel = TechnologyModel.Instance;
            titleName = m_objWgt.transform.Find("Background/Txt_Title").GetComponent<AorText>();
            m_txtDesc = UIUtils.GetChild<Text>(m_objWgt, "itemPos/Lbl_Desc");
            text_lv= m_objWgt.transform.Find("itemPos/text_lv").GetComponent<AorText>();
            icon= m_objWgt.transform.Find("itemPos/icon").GetComponent<AorRawImage>();
            m_objMaxLevel = UIUtils.GetChild(m_objWgt, "Free/Lbl_MaxLevel");
            conditionGrid = m_objWgt.transform.Find("Free/conditionGrid");
            costResGrid = m_objWgt.transform.Find("Free/resCostGrid");
            //费用界面
            m_objFree = UIUtils.GetChild(m_objWgt, "Free");
            // The parents of this button and of m_btnUpgrade are what UpdateUpgradeState hides
            // when no further level exists.
            m_btnUpgradeNow_Free = UIUtils.GetChild<AorButton>(m_objFree, "Btn_UpgradeImmediate/Btn_UpgradeImmediate");
            m_btnUpgradeNow_Free.onClick.AddListener(OnBtnUpgradeImmeditalyClick);

            m_btnUpgrade = UIUtils.GetChild<AorButton>(m_objFree, "Btn_Upgrade/Btn_Upgrade");
            m_btnUpgrade.onClick.AddListener(OnBtnUpgradeClick);

            m_txtUpgradeNow_Free = UIUtils.GetChild<Text>(m_objFree, "Btn_UpgradeImmediate/Cost");
            m_txtUpgate_Time = UIUtils.GetChild<Text>(m_objFree, "Btn_Upgrade/Cost");


            //升级界面
            m_objUpgrading = UIUtils.GetChild(m_objWgt, "Upgrade");

            Btn_UpgradeImmediate = UIUtils.GetChild<AorButton>(m_objUpgrading, "Btn_UpgradeImmediate/Btn_UpgradeImmediate");
            // The label and the click action of this button both depend on
            // IsCanAskSociatyHelpBuildingFunction.
            m_btnUpgradeNow_ItemSpeed =  UIUtils.GetChild<AorButton>(m_objUpgrading, "Btn_ItemUpgradeSpeed");
            text_itemSpeed = m_btnUpgradeNow_ItemSpeed.transform.Find("Text").GetComponent<AorText>();
            m_btnUpgradeNow_ItemSpeed.onClick.AddListener(OnBtnUpgradeItemSpeedItem);
            Btn_UpgradeImmediate.onClick.AddListener(OnBtnUpgradeImmediatelyCurTechClick);

            m_btnUpgradeNow_NotFreeBtnWriting = UIUtils.GetChild<Text>(Btn_UpgradeImmediate.transform, "Text");

            m_btnCancel = UIUtils.GetChild<AorButton>(m_objUpgrading, "Btn_Cancel"); 
            m_btnCancel.onClick.AddListener(OnBtnCancelClick);

            m_txtUpgradeNow_NotFree = UIUtils.GetChild<Text>(m_objUpgrading, "Btn_UpgradeImmediate/Cost");
            m_sldProgress = UIUtils.GetChild<Slider>(m_objUpgrading, "Sld_Progress");
            m_txtCurTime = UIUtils.GetChild<Text>(m_objUpgrading, "Sld_Progress/Txt_Time");

            m_btnHide = UIUtils.GetChild<AorButton>(m_objWgt, "closeBtn");
            m_btnHide.onClick.AddListener(OnBtnHideClick);

           
            // The load starts last, so conditionGrid is already set when its callback adds rows to
            // it.
            InitLoadCostItem();
        }

        void InitLoadCostItem()
        {
            // The queue row is added first and the level row second, which sets their order in
            // conditionGrid.
            mMono.AorLoadObj("CommRes/Common/Items/ResCostItem", (objTempCostFab) => {
                if (this == null || objTempCostFab == null) return;
                m_objTempCostFab = objTempCostFab as GameObject;
                m_objTempCostFab.SetActive(false);
                idleQueueItem= UIUtils.AddChild(m_objTempCostFab, conditionGrid).GetComponent<ResCostItem>();
                needLvCostItem = UIUtils.AddChild(m_objTempCostFab, conditionGrid).GetComponent<ResCostItem>();
            });
        }

        #region 界面刷新
        /// <summary>
        /// 升级等级倒计时刷新
        /// </summary>
        public void UpdateTime()
        {
            m_txtCurTime.text = TimeUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime());
            // Progress is 1 minus remaining over total; for example, 300 remaining of 1200 gives
            // 0.75.
            m_sldProgress.value = 1 - ((float)m_kModel.GetUpgradeRemainTime() / (float)m_kModel.UpgradeSumNeedTime);
            // The gold cost is recomputed only while this panel's technology is the one upgrading;
            // otherwise only the queue row is refreshed.
            if (m_kModel.CurUpgradeTechId != 0 && m_kModel.CurUpgradeTechId == m_nSid)
            {
                int nCost = GameUtils.GetTimeAndResChangeRmb(m_kModel.GetUpgradeRemainTime(), null);
                m_txtUpgradeNow_NotFree.gameObject.SetActive(true);
                m_btnUpgradeNow_NotFreeBtnWriting.text = Lang.get("Common_RMBSpeed");
                // The cost text is purple when the player can afford it and red when not;
                // UpdateUpgradeState applies the same rule.
                Color strColor = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, nCost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed;
                m_txtUpgradeNow_NotFree.text = ColorTools.HandlerTextAddColor(strColor, nCost.ToString());
            }
            else
            {
                // Passes 0 to the queue text while no upgrade runs and 1 while one does, and marks
                // the row satisfied only when the queue is idle.
                idleQueueItem.InitWritingAndHint(Lang.get("Technology_Queue", m_kModel.CurUpgradeTechId == 0 ? 0 : 1), m_kModel.CurUpgradeTechId == 0);
            }
        }
        /// <summary>
        /// 界面数据刷新
        /// </summary>
        /// <param name="data"></param>
        public void UpdateData(TechnologyData data)
        {
            // Sid and level must be stored before UpdateUpgradeState, which reads them.
            m_objWgt.SetActive(true);
            icon.LoadImage(data.Config.icon);
            m_nSid = data.Sid;
            m_nLv = data.Lv;
            titleName.text= data.Config.name;
            text_lv.text= string.Format("{0}/{1}", data.Lv, data.MaxLv);
            m_txtDesc.text = TechnologyModel.Instance.GetUpgradeDesc(data.Config, data.Lv);
            UpdateUpgradeState();
        }

        /// <summary>
        /// 设置升级状态
        /// </summary>
        public void UpdateUpgradeState()
        {
            // Same test as in UpdateTime, so both methods agree on which section is live.
            if (m_kModel.CurUpgradeTechId != 0 && m_kModel.CurUpgradeTechId == m_nSid)
            {
                m_objFree.SetActive(false);
                // UpdateTime fills the countdown, slider and cost before the section is shown.
                UpdateTime();
                m_objUpgrading.SetActive(true);
                m_btnUpgradeNow_ItemSpeed.gameObject.SetActive(true);

                int nCost = GameUtils.GetTimeAndResChangeRmb(m_kModel.GetUpgradeRemainTime(), null);
                Color strColor = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, nCost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed;
                m_txtUpgradeNow_NotFree.text = ColorTools.HandlerTextAddColor(strColor, nCost.ToString());
                m_txtUpgradeNow_NotFree.gameObject.SetActive(true);
                m_btnUpgradeNow_NotFreeBtnWriting.text = Lang.get("Common_RMBSpeed");
                m_txtCurTime.text = TimeUtils.GetTimeDesc(m_kModel.GetUpgradeRemainTime());
                // The label key is chosen by the same check OnBtnUpgradeItemSpeedItem uses, so the
                // text matches what a click does.
                text_itemSpeed.text = Lang.get(  BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.TechnologyAcademy, BuildingSpeedOnType.BuildingFunction) ? "BuildingUpgrade_AskSociatyHelp" : "BuildingUpgradeBar_ItemSpeed");
            }
            else
            {
                m_objFree.SetActive(true);
                m_objUpgrading.SetActive(false);
                // Cost and duration shown here are for upgrading from the stored level.
                int nCost = m_kModel.GetUpgradeImmediatelyCost(m_nSid, m_nLv);
                Color strColor = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, nCost, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed;
                m_txtUpgradeNow_Free.text = ColorTools.HandlerTextAddColor(strColor, nCost.ToString());
                int nTime = m_kModel.GetUpgradeNeedTime(m_nSid, m_nLv);
                m_txtUpgate_Time.text = TimeUtils.GetTimeDesc(nTime);

                var config = m_kModel.GetConfig(m_nSid);

                // Both upgrade buttons show only when a config exists and the level is below
                // maxLv; with maxLv 10 and level 10, or a null config, both are hidden.
                if (config != null && config.maxLv > m_nLv)
                {
                    m_btnUpgradeNow_Free.transform.parent.gameObject.SetActive(true);
                    m_btnUpgrade.transform.parent.gameObject.SetActive(true);
                }
                else
                {   
                    m_btnUpgradeNow_Free.transform.parent.gameObject.SetActive(false);
                    m_btnUpgrade.transform.parent.gameObject.SetActive(false);
                }

                UpgradeRes(config);
            }

        }

        private void UpgradeRes(TechnologyConfig config)
        {
            // The max-level result decides the max-level label, the cost rows, the level row and
            // the queue row together; config.id is read only when that level is not reached.
            bool reachMaxLevel = m_kModel.IsReachMaxLevel(m_nSid);
            m_objMaxLevel.SetActive(reachMaxLevel);
            if (!reachMaxLevel)
            {
                List<ItemData> costList = TechnologyModel.Instance.GetUpgradeCost(config.id, m_nLv);

                // Fills the pool in order. With 3 costs and 5 pooled rows, rows 0 to 2 are filled
                // and rows 3 and 4 are hidden; with 1 pooled row, 2 rows are added.
                for (int i = 0; i < costList.Count; ++i)
                {
                    if (m_kCostList.Count <= i)
                    {
                        ResCostItem kItem = UIUtils.AddChild(m_objTempCostFab, costResGrid).GetComponent<ResCostItem>();
                        m_kCostList.Add(kItem);
                    }
                    m_kCostList[i].gameObject.SetActive(true);
                    m_kCostList[i].InitCostData(costList[i]);
                }
                for (int i = costList.Count; i < m_kCostList.Count; ++i)
                {
                    m_kCostList[i].gameObject.SetActive(false);
                }

                // The level row counts as met when the academy level is at least needLv. For
                // example, with 8 needed and 7 present it is unmet, and its action guides the
                // player to upgrade the academy.
                int curBuildingLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy);
                int needLv = m_kModel.GetUpgradeNeedLv(config, m_nLv);
                needLvCostItem.gameObject.SetActive(true);
                needLvCostItem.InitPrecondition(BuildingManager.Inst.GetBuildingName(BuildingSID.TechnologyAcademy),
                      needLv, curBuildingLv >= needLv, () => FunctionGuide.Instance.GuideBuildingUpgrade(BuildingSID.TechnologyAcademy));
            }
            else
            {
                for (int i = 0; i < m_kCostList.Count; ++i)
                {
                    m_kCostList[i].gameObject.SetActive(false);
                }
                needLvCostItem.gameObject.SetActive(false);
            }
            // At max level the queue row is hidden, but its text is still updated.
            idleQueueItem.gameObject.SetActive(!reachMaxLevel);
            idleQueueItem.InitWritingAndHint(Lang.get("Technology_Queue", m_kModel.CurUpgradeTechId == 0 ? 0 : 1), m_kModel.CurUpgradeTechId == 0);
        }

        #endregion


        #region 事件方法
        private void OnBtnUpgradeImmeditalyClick()
        {
            // The confirmation reuses the cost string shown on the button, and the request is sent
            // only from the confirm callback.
            GameUtils.UseRmbTips( Lang.get("Tip_CostRmbSpeedUp2", m_txtUpgradeNow_Free.text, Lang.get("BuildingUpgrade_Upgrade")), Lang.get("Common_Title"),
                "",
                (args) => { m_kModel.SendUpgradeImmediately(m_nSid); }, null);
        }

        private void OnBtnUpgradeClick()
        {
            // A normal upgrade is sent at once, with no confirmation.
            m_kModel.SendUpgrade(m_nSid);
        }

        private void OnBtnUpgradeImmediatelyCurTechClick()
        {
            // Passes no sid, because it finishes whatever upgrade the model holds as current.
            GameUtils.UseRmbTips( Lang.get("Tip_CostRmbSpeedUp2", m_txtUpgradeNow_NotFree.text, Lang.get("BuildingUpgrade_Upgrade")), Lang.get("Common_Title"),
                "",
                (args) => { m_kModel.SendGoldUpgradeFinish(); }, null);

        }
        private void OnBtnUpgradeItemSpeedItem()
        {
            // UpdateUpgradeState is passed as the callback so the panel refreshes after the help
            // request.
            if(BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(BuildingSID.TechnologyAcademy, BuildingSpeedOnType.BuildingFunction))
            {
                BuildingManager.Inst.AskSociatyHelp(BuildingSID.TechnologyAcademy, UpdateUpgradeState);
            }
            else
            {
                FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.TechnologyAcademy, BuildingSpeedOnType.BuildingFunction);
            }
        }

        private void OnBtnCancelClick()
        {
            // Cancels at once, with no confirmation step.
            m_kModel.SendCancelUpgrade();
        }

        private void OnBtnBuildingReqClick()
        {
            // Same guide action as the level precondition row's callback.
            FunctionGuide.Instance.GuideBuildingUpgrade(BuildingSID.TechnologyAcademy);
        }

        private void OnBtnHideClick()
        {
            // Only deactivates the panel; stored sid, level, rows and listeners remain, and
            // UpdateData shows it again.
            m_objWgt.SetActive(false);
        }
        #endregion
    }
}
