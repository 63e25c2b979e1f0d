/*
 * Fills one row of a one-time-recharge activity: a description with the recharge amount, how many
 * claims remain, a state-driven button and a scroll list of preview awards. InitView chooses the
 * button by data.ItemState. State 1 opens the recharge guide, state 0 sends a claim request and
 * state 2 marks the row as claimed with no click handler. After a claim succeeds, the handler
 * updates GotTimes and ItemState on the shared data object and calls InitView again to redraw the
 * row. It also raises a global event with the activity's script name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using GameLib;
using HonorFore.Asset;

namespace GameLib
{
    public class RechargeOneActivityItem : MonoSwitch
    {
        private MyScrollList m_MyScrollList;
        private Text m_desc;
        private Text m_stateText;
        private AorButton m_btn;
        private AorImage m_imgBtn;
        private OneRechargeActivityWindow m_RechargeActivityWindow;
        private ActivityOneRecharge m_activity;
        private OneActivityRechargeData m_currentData;
        Transform m_Transform;



        void Awake()
        {
            m_Transform = transform;
            m_desc = m_Transform.Find("Desc").GetComponent<Text>();
            m_stateText = m_Transform.Find("stateBack/Text").GetComponent<Text>();
            m_btn = m_Transform.Find("btn").GetComponent<AorButton>();
            m_imgBtn = m_btn.GetComponent<AorImage>();

            m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
        }

        public void InitView(ActivityOneRecharge activity, OneActivityRechargeData data, OneRechargeActivityWindow _RechargeActivityWindow)
        {
            m_RechargeActivityWindow = _RechargeActivityWindow;
            m_activity = activity;
            m_currentData = data;
            m_desc.supportRichText = true;
            // The amount is data.RMB plus the currency word, wrapped in a fixed colour through
            // rich text. supportRichText is turned on just above so the tag takes effect.
            m_desc.text = Lang.get("RechargeOneActivityItem_1") + ColorTools.HandlerTextAddColor(new UnityEngine.Color(0.9019608f, 0.7647059f, 0.4f), data.RMB + Lang.get("Res_Rmb"));
            // While CurrentCount is below AllCount, the remaining number is shown in green; for
            // example AllCount 3 and CurrentCount 1 gives "2/3". Otherwise the label reads
            // 0/AllCount.
            if (data.CurrentCount < data.AllCount)
            {
               m_stateText.text= string.Format("{0}：<color=#7fb05e>{1}/{2}</color>", Lang.get("Common_Time"), data.AllCount - data.CurrentCount, data.AllCount);
            }
            else
            {
                m_stateText.text = string.Format("{0}：{1}/{2}", Lang.get("Common_Time"), 0, data.AllCount);
            }
            // Only the claimed state (2) greys the button.
            m_btn.SetGray(2 == data.ItemState);
            Text btnText = m_btn.transform.Find("Text").GetComponent<Text>();
            if (1 == data.ItemState)
            {
                btnText.text = Lang.get("EveryDayRechargeActivityWindow_1");

                m_imgBtn.LoadImage("AtlasTest/Activity/Activity2_RGB", "btn_3");
                UIUtils.JustAddOneButtonEvent(m_btn, () =>
                {
                    FunctionGuide.Instance.GuideRecharge(false, ELoadType.Default, true);
                    
                });

            }
            else if (0 == data.ItemState)
            {
                btnText.text = Lang.get("Task_Get");
                m_imgBtn.LoadImage("AtlasTest/Activity/Activity2_RGB", "btn_4");
                UIUtils.JustAddOneButtonEvent(m_btn, () =>
                {
                    GameNetBase.getNet<ActivityNet>().Get(m_activity.sid, data.Sid, 0, (erlArray) =>
                    {
                        // The new state depends on the updated claim count. With AllCount 3 and
                        // CurrentCount 2, the first claim makes GotTimes 1 and 2 − 1 > 0, so the
                        // state stays 0. The second claim makes GotTimes 2 and 2 − 2 = 0, so the
                        // state becomes 1 (recharge). A third claim reaches AllCount and the state
                        // becomes 2.
                        data.GotTimes ++;
                        if (data.GotTimes == data.AllCount)
                        {
                            data.ItemState = 2;
                        }
                        else if (data.CurrentCount - data.GotTimes > 0)
                        {
                            data.ItemState = 0;
                        }
                        else
                        {
                            data.ItemState = 1;
                        }
                        List<AwardData> _awardDatas = PlayerModel.Inst.ParseAward(erlArray, 2);
                        //作用显示获得的物品
                        GetAwardManager.Instance.ShowGetAwardWindow(_awardDatas);
                        // Redrawing from the same data object applies the new state to the label
                        // and the button. This call also restarts the award scroll list.
                        InitView(m_activity, m_currentData, m_RechargeActivityWindow);
                        // Other listeners learn which activity just paid out through the script
                        // name.
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ActivityGetAward, activity.ScriptName);


                    });

                });

            }
            //已领取
            else if (2 == data.ItemState)
            {
                // States 0 and 1 attach handlers, so a claimed row clears them to make the button
                // do nothing.
                m_btn.onClick.RemoveAllListeners();
                m_imgBtn.LoadImage("AtlasTest/Activity/Activity2_RGB", "btn_3");
                btnText.text =  Lang.get("Task_HasGet");
            }
            // Award cells are built from the common bag-item prefab, one per preview award.
            m_MyScrollList.StartUpdataDragInfo(data.PreAwardDataList.Count, RefreshItem, "CommRes/Common/Items/BagItem");

        }

        void RefreshItem(Transform Trns, int index)
        {
            // The generic cell prefab may not carry an ItemPref, so one is added on first use and
            // reused afterwards.
            ItemPref _ItemPref = Trns.GetComponent<ItemPref>();

            if (null == _ItemPref)
            {
                _ItemPref = Trns.gameObject.AddComponent<ItemPref>();
            }
            // Cells are drawn at 90% scale and without item names.
            _ItemPref.transform.localScale = Vector3.one * 0.9f;
            _ItemPref.SetData(m_currentData.PreAwardDataList[index], true, false);
            _ItemPref.ShowName(false, false);
        }
    }

}
