/*
 * Dialog for choosing how many times to sweep a level, showing the PvE point cost, and sending the
 * sweep request. OnStart takes an optional callback from StartArgs and the level, item and count
 * from DropSourceModel, then calls InitView. InitView works out the remaining runs, fills the
 * texts and binds the controls. It runs again after each successful sweep and from the shortage
 * prompt. The slider, the +/- buttons and the sweep button all read and write m_currentTimes.
 * UpdateSlider turns that value into text, button states and cost.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorCore;
using DG.Tweening;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Game;
using HonorCore.Config;

namespace GameLib
{
    public class LevelSweepWindow : AorWindowBase
    {
        UnityEngine.UI.Text m_TipContent;
        UnityEngine.UI.Text m_CostText;
        UnityEngine.UI.Text m_SelectText;
        AorButton m_btnAdd;
        AorButton m_btnSub;
        Slider m_Slider;
        AorButton m_btnClose;
        private AorWindowBase m_AorWindowBase;
        private AorButton m_btnSweep;
        /// <summary>
        /// Optional callback from StartArgs[0], called after each successful sweep reply.
        /// </summary>
        private CallBack m_callBack;
        private LevelItemData m_LevelItemData;
        /// <summary>
        /// Runs still allowed today, computed in InitView.
        /// </summary>
        private float m_remainTimes;
        private Transform m_Transform;
        /// <summary>
        /// When nonzero, this level ID is used instead of the current level.
        /// </summary>
        private long mDropLevelID;
        private long showItemID;
        /// <summary>
        /// Number of items of showItemID the sweep needs. The item row is activated only when this
        /// is above zero.
        /// </summary>
        private int count;
        //需要道具
        private Transform mCommonItemRoot;
        private AorText mShowText;
        private GameObject mSelect;
        private ItemPref mItem;
        protected override void OnStart()
        {
            base.OnStart();
            this.m_Transform = this.transform;
            this.m_AorWindowBase = this.m_Transform.GetComponent<AorWindowBase>();
            this.m_TipContent = m_Transform.Find("Window#/Bg/Text").GetComponent<UnityEngine.UI.Text>();
            this.m_CostText = m_Transform.Find("Window#/Op/Cost/Text").GetComponent<UnityEngine.UI.Text>();
            this.m_SelectText = m_Transform.Find("Window#/Buy_Sld/Text_Num").GetComponent<UnityEngine.UI.Text>();
            this.m_btnAdd = m_Transform.Find("Window#/Buy_Sld/Btn_Add").GetComponent<AorButton>();
            this.m_btnSub = m_Transform.Find("Window#/Buy_Sld/Btn_Sub").GetComponent<AorButton>();
            this.m_Slider = m_Transform.Find("Window#/Buy_Sld/Slider").GetComponent<UnityEngine.UI.Slider>();
            this.m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
            this.m_btnSweep = m_Transform.Find("Window#/Op/BtnSweep").GetComponent<AorButton>();
            mCommonItemRoot = m_Transform.Find("Window#/Op/Item");
            mShowText = m_Transform.Find("Window#/Op/Item/Text_Num").GetComponent<AorText>();
            mSelect = m_Transform.Find("Window#/Op/Item/Select").gameObject;
            // StartArgs is optional. Without it m_callBack stays null and no callback is made.
            if (this.m_AorWindowBase.StartArgs != null && this.m_AorWindowBase.StartArgs.Length > 0)
            {
                this.m_callBack = (CallBack)this.m_AorWindowBase.StartArgs[0];
            }
            mDropLevelID = DropSourceModel.Instance.mLevelID;
            count = DropSourceModel.Instance.NeedCount;
            showItemID = DropSourceModel.Instance.ShowItemID;
            InitView();
        }

        private void InitView()
        {
            m_LevelItemData = LevelModel.Instance.CurrentLevelItemData;
            if (mDropLevelID != 0)
            {
                m_LevelItemData = LevelModel.Instance.GetLevelItemData(mDropLevelID);
            }
            // Remaining runs are the config maximum minus runs already fought. For example,
            // maxTimes 10 and AllFightTimes 7 give 3.
            m_remainTimes = m_LevelItemData.config.maxTimes - m_LevelItemData.AllFightTimes;
            if (m_remainTimes <= 0)
            {
                CloseView();
            }
            m_TipContent.text = Lang.get("LevelSweepWindow_1") + m_remainTimes + Lang.get("lansign3");
            // Pushes the current run count to the slider position. m_currentTimes keeps its value
            // across repeated InitView calls.
            UpdateSlider(true);
            //需要物品
            if(count > 0)
            {
                ItemConfig cfg = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(showItemID);
                ItemData mIemData = BagManager.Inst.GetItemDataBySid(showItemID);
                mCommonItemRoot.gameObject.SetActive(true);
                // The item prefab is loaded asynchronously the first time only. Later calls reuse
                // mItem, and cfg is captured for the load callback.
                if (mItem == null)
                {
                    ResourceTool.CreatObj("CommRes/Common/Items/CommonItem", (_obj) =>
                    {
                        _obj.transform.SetParent(mCommonItemRoot, false);
                        mItem = _obj.GetComponent<ItemPref>();
                        mItem.SetData(cfg, true);
                        mItem.ShowCount(false);
                        mItem.ShowName(false);
                    });
                }
                else
                {
                    mItem.SetData(cfg, true);
                    mItem.ShowCount(false);
                    mItem.ShowName(false);
                }
                // The check mark and the green or red color both compare the owned count with the
                // needed count. For example, owning 2 of 3 needed shows the red count "2" followed
                // by "/3".
                mSelect.SetActive(mIemData.count >= count);
                string mColor = mIemData.count >= count ? "SociatyColor_Green" : "SociatyColor_Red";
                mShowText.text = Lang.get(mColor, mIemData.count) + "/" + count;
            }
            // Clearing listeners first matters because InitView can run several times. Without it
            // each call would add another slider handler.
            this.m_Slider.onValueChanged.RemoveAllListeners();
            this.m_Slider.onValueChanged.AddListener(SliderValueChanged);
            UIUtils.JustAddOneButtonEvent(this.m_btnAdd, AddBtn);
            UIUtils.JustAddOneButtonEvent(this.m_btnSub, SubBtn);
            UIUtils.JustAddOneButtonEvent(this.m_btnSweep, SweepBtn);
            UIUtils.JustAddOneButtonEvent(this.m_btnClose, CloseView);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
        }

        private void SliderValueChanged(float value)
        {
            // Keeps at least one run selected. With 4 runs left the minimum value is 0.25, so a
            // drag to 0.1 snaps back to 0.25. The 0.001 margin allows for float rounding.
            if (value < 1f / m_remainTimes - 0.001f)
            {
                m_Slider.value = 1f / m_remainTimes;
            }
            // Converts the slider fraction to whole runs. For example, 4 remaining and value 0.6
            // give floor(2.4) = 2. The next two lines clamp the result to the range 1 to
            // remaining.
            m_currentTimes = Mathf.FloorToInt(m_remainTimes * value);
            m_currentTimes = m_currentTimes > m_remainTimes ? m_remainTimes : m_currentTimes;
            m_currentTimes = m_currentTimes < 1 && m_remainTimes > 0 ? 1 : m_currentTimes;
            // Passes false so the slider is not written back while the user drags it.
            UpdateSlider(false);
        }

        /// <summary>
        /// Selected run count. It starts at 1 and is held as a float to match m_remainTimes.
        /// </summary>
        private float m_currentTimes = 1f;
        private void UpdateSlider(bool isUpdateSlider)
        {
            // Add is given true once the count reaches the remaining runs, and Sub once the count
            // is down to 1.
            this.m_btnAdd.SetGrayWithInteractable(this.m_currentTimes >= m_remainTimes);
            this.m_btnSub.SetGrayWithInteractable(this.m_currentTimes <= 1);
            this.m_SelectText.text = (int)m_currentTimes + "/" + m_remainTimes;
            if (isUpdateSlider)
            {
                this.m_Slider.value = m_currentTimes / m_remainTimes;
            }
            // Cost is strength per run times runs. For example, 6 × 3 = 18. If the player has
            // fewer points, their point total is shown in red.
            int cost = (int)(m_LevelItemData.config.strength * m_currentTimes);
            if (PlayerModel.Inst.PvePoint >= cost)
            {
                this.m_CostText.text = cost.ToString() + "/" + PlayerModel.Inst.PvePoint.ToString();
            }
            else
            {
                this.m_CostText.text = cost.ToString() + "/" + ColorTools.HandlerTextAddColor(Color.red, PlayerModel.Inst.PvePoint.ToString());
            }
        }

        private void AddBtn()
        {
            m_currentTimes++;
            m_currentTimes = m_currentTimes > m_remainTimes ? m_remainTimes : m_currentTimes;
            UpdateSlider(true);
        }

        private void SubBtn()
        {
            m_currentTimes--;
            m_currentTimes = m_currentTimes < 1 ? 1 : m_currentTimes;
            UpdateSlider(true);
        }

        private void SweepBtn()
        {
            // The check uses the same product as UpdateSlider. On shortage the prompt gets
            // InitView as its callback so the dialog refreshes, and return stops the request.
            float cost = m_LevelItemData.config.strength * m_currentTimes;
            if (cost > PlayerModel.Inst.PvePoint)
            {
                CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_14"), false, InitView);
                return;
            }
            // Always sends formation index 0 and the count truncated to an int.
            Sweep(m_LevelItemData, 0, (int)m_currentTimes);
        }
        private void Sweep(LevelItemData data, int formationIndex, int number)
        {
            // Runs when the server replies. The first reply element is parsed as the award list.
            // Fight times and PvE points are then updated locally, and InitView recomputes
            // remaining runs and cost.
            GameNetBase.getNet<LevelNet>().Sweep((int)data.config.id, formationIndex, number, (object result) =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailWindow_4", number));
                ErlArray reply = result as ErlArray;
                List<AwardData> showAwards = PlayerModel.Inst.ParseAward(reply.Value[0] as ErlArray, 2);
                GetAwardManager.Instance.ShowGetAwardWindow(showAwards);
                data.AllFightTimes += number;
                PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, m_LevelItemData.config.strength * number);
                InitView();
                if (m_callBack != null)
                {
                    m_callBack();
                }
            });
        }

        private void CloseView()
        {
            // Also removes the SG_OnUIClosed handler that InitView added.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelSweepWindow);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
        }

        private void OnUIClosed(params object[] args)
        {

        }
    }
}
