/*
 * Shows a daily recharge activity: progress toward a recharge target, a preview list of the
 * rewards, and one button that either sends the player to recharge or claims the reward. Data is
 * fetched from the server by script name, and ShowPanel fills the panel from the first activity
 * returned. The same fetch runs again on every RechargeSucceed event while the window exists. The
 * State of the current entry drives the layout: 0 means not yet recharged, 1 means claimable, and
 * 2 is set after a claim.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using HonorCore.Config;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class EveryDayRechargeActivityTwoWindow : AorWindowBase
    {
        private string ItemPath = "CommRes/Common/Items/EveryDayItem";

        private Transform m_Transform;

        private AorButton m_btnClose;

        private AorImage npcIcon;

        private MyScrollList m_MyScrollList;

        private AorText m_Tips;

        private AorButton m_Surebtn;

        private AorText m_SureBtnTxt;

        private AorImage m_SureBtnImg;

        private Text m_CurrentCount;

        private Text m_RemainCount;

        private Text m_AllCount;

        private Transform m_NeedRecharge_0;

        private GameObject m_GetAwardObj;
        private GameObject m_GotAwardObj;
        private string m_scriptName;

        /// <summary>
        /// Holds the reward list shown by the scroll list; the item callback reads entries from
        /// here by index.
        /// </summary>
        private List<AwardData> nowDataList = null;

        /// <summary>
        /// 当前活动数据
        /// </summary>
        private ActivityEveryDayTwoRecharge m_currentData;

        /// <summary>
        /// Caches panel parts by fixed child paths under "Window#". A renamed child makes Find
        /// return null, and the chained call then throws.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            m_Transform = base.transform;

            m_MyScrollList = m_Transform.Find("Window#/Panel/InfoRoot/ScrollList").GetComponent<MyScrollList>();
            npcIcon = m_Transform.Find("Window#/Panel/npcIcon").GetComponent<AorImage>();
            m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();

            m_Tips = m_Transform.Find("Window#/Panel/CollectDescBG/CollectDesc").GetComponent<AorText>();

            m_Surebtn = m_Transform.Find("Window#/Panel/InfoRoot/btn").GetComponent<AorButton>();
            m_SureBtnTxt = m_Transform.Find("Window#/Panel/InfoRoot/btn/Text").GetComponent<AorText>();
            m_SureBtnImg = m_Transform.Find("Window#/Panel/InfoRoot/btn").GetComponent<AorImage>();

            m_GotAwardObj = m_Transform.Find("Window#/Panel/InfoRoot/GotAward").gameObject;

            m_GetAwardObj = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount/GetAward").gameObject;
            m_NeedRecharge_0 = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount/NeedRecharge_0");
            m_RemainCount = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount/NeedRecharge_0/RemainCount").GetComponent<Text>();

            m_CurrentCount = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount").GetComponent<Text>();
            m_AllCount = m_Transform.Find("Window#/Panel/InfoRoot/AllCount").GetComponent<Text>();
        }

        protected override void OnStart()
        {
            base.OnStart();

            npcIcon.LoadImage("TextureTest/NPC/EveryDayRecharge_role_RGB", "EveryDayRecharge_role_RGB", null, "TextureTest/NPC/EveryDayRecharge_role_Mat");

            UIUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
            UIUtils.JustAddOneButtonEvent(m_Surebtn, SureBtn);
            // The script name has to be set before RefreshPanel, which fetches by it.
            SetScriptName("active_everday_cash_two");
            RefreshPanel();
            // OnDestroy removes the listener using the same method, so a closed window stops
            // re-fetching after recharges.
            Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshPanel);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshPanel);
        }

        /// <summary>
        /// State 0 opens the recharge guide; any other state sends the claim for this entry. The
        /// reply marks the entry as 2 and updates only the button, so the counts stay as they were
        /// until the next fetch.
        /// </summary>
        private void SureBtn()
        {
            if (m_currentData.CurrentData.State == 0)
            {
                FunctionGuide.Instance.GuideRecharge();
            }
            else
            {
                GameNetBase.getNet<ActivityNet>().Get(m_currentData.sid, m_currentData.CurrentData.Sid, 1, (ErlArray erlArray) =>
                {
                    m_currentData.CurrentData.State = 2;
                    var awardList = PlayerModel.Inst.ParseAward(erlArray);

                    GetAwardManager.Instance.ShowGetAwardWindow(awardList);
                    RefreshSureBtn();
                });
            }
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.EveryDayRechargeActivityTwoWindow, null);
        }

        /// <summary>
        /// The params signature lets the same method serve both as a direct call and as the
        /// RechargeSucceed handler. ShowPanel runs when the fetch completes.
        /// </summary>
        private void RefreshPanel(params object[] args)
        {
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_scriptName, ShowPanel);
        }

        public void SetScriptName(string scriptName)
        {
            m_scriptName = scriptName;
        }

        private void ShowPanel()
        {
            nowDataList = null;
            m_Tips.text = Lang.get("EveryDayRechargeActivityWindowdes1");

            var tmpList = ActivityModel.Inst.GetActivityListByType<ActivityEveryDayTwoRecharge>(m_scriptName);

            // Only the first activity matching the script name is shown, so the list must hold at
            // least one entry.
            m_currentData = tmpList[0];

            m_CurrentCount.text = m_currentData.CurrentData.Current.ToString();

            // Before the target is reached, the remaining amount is shown. Example: AllCount 60
            // and Current 20 show 40. In the other states the got-award marker replaces it.
            if (m_currentData.CurrentData.State == 0)
            {
                m_NeedRecharge_0.gameObject.SetActive(true);
                m_GetAwardObj.SetActive(false);
                m_RemainCount.gameObject.SetActive(true);
                m_RemainCount.text = (m_currentData.CurrentData.AllCount - m_currentData.CurrentData.Current).ToString();
            }
            else
            {
                m_RemainCount.gameObject.SetActive(false);
                m_NeedRecharge_0.gameObject.SetActive(false);
                m_GetAwardObj.SetActive(true);
            }

            m_AllCount.text = m_currentData.CurrentData.AllCount.ToString();

            RefreshScroll();
            RefreshSureBtn();
        }

        /// <summary>
        /// Fills a prefab's BagItem child with the award and writes the item's name in its quality
        /// colour from ItemConfig.
        /// </summary>
        private void initOptionalAwardPrefab(Transform tran, AwardData data)
        {
            ItemPref item = tran.Find("BagItem").GetComponent<ItemPref>();
            item.SetData(data);

            item.ShowName(false);

            Text _Text = tran.Find("back1/Text").GetComponent<Text>();
            ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(data.sid);
            _Text.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(itemConfig.quality), itemConfig.name);
        }

        private void RefreshScroll(params object[] args)
        {
            nowDataList = m_currentData.CurrentData.FixedPreAwardDataList;
            // The scroll list asks for one item per award, passing the object for each slot and
            // its index. An ItemPref is added the first time an object lacks one. Awards whose sid
            // matches a RoleConfig get a click that opens the role's info panel at the item's
            // position; other awards use the default item setup.
            m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, (Transform _SelectObj, int _SelectNum) =>
            {
                ItemPref item = _SelectObj.GetComponent<ItemPref>();
                if (null == item)
                {
                    item = _SelectObj.gameObject.AddComponent<ItemPref>();
                }
                RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(nowDataList[_SelectNum].sid);
                if (roleConfig != null)
                {
                    item.SetData(nowDataList[_SelectNum], false, false);

                    item.SetClick((obj) =>
                    {
                        ItemInfoModel.Inst.OpenPanel(roleConfig, _SelectObj.gameObject.transform.position, true, true);
                    }, true);
                }
                else
                {
                    item.SetData(nowDataList[_SelectNum]);
                }
            }, ItemPath);
        }


        /// <summary>
        /// Hides both the button and the claimed marker first, then shows exactly one of them: a
        /// recharge button in state 0, a claim button in state 1, and the claimed marker for any
        /// other state.
        /// </summary>
        private void RefreshSureBtn()
        {
            m_GotAwardObj.SetActive(false);
            m_Surebtn.gameObject.SetActive(false);
            if (m_currentData.CurrentData.State == 0)//未领取  未开始充值
            {
                m_Surebtn.gameObject.SetActive(true);
                m_SureBtnImg.LoadImage("AtlasTest/Activity/Activity2_RGB", "btn_3");
                m_SureBtnTxt.text = Lang.get("EveryDayRechargeActivityWindow_1");
            }
            else if (m_currentData.CurrentData.State == 1)//未领取  已开始充值
            {
                m_Surebtn.gameObject.SetActive(true);
                m_SureBtnTxt.text = Lang.get("Task_Get");
                m_SureBtnImg.LoadImage("AtlasTest/Activity/Activity2_RGB", "btn_4");
            }
            else
            {
                m_Surebtn.gameObject.SetActive(false);
                m_GotAwardObj.SetActive(true);
            }
        }
    }
}
