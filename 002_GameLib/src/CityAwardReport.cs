/*
 * Fills a mail view that reports a city attack's result: sender, time, a linked description, the
 * player's rank and damage share, a ranking list and award icons. Setting Data stores the mail and
 * rebuilds everything through RefreshUI. OnAwake must therefore run before Data is set, since it
 * looks up the widgets and hooks the delete button and link clicks. Ranking rows and award icons
 * are loaded asynchronously from the two prefab paths and parented as each load finishes. Deleting
 * goes through MailModel; its callback announces the deletion globally and closes the report
 * window.
 */
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using HonorFore.App;
using System.Text.RegularExpressions;
using DG.Tweening;


namespace GameLib
{
    /// <summary>
    /// 主城战斗结果
    /// </summary>
    public class CityAwardReport : MonoSwitch
    {
   

        private const string CONST_AWARD_ITEM = "TSUprefabs/BattleReportView/ziyuanItem";
        private const string CONST_RANK_ITEM = "TSUprefabs/BattleReportView/rankItem";
        private AorText m_SenderName;
        private AorText m_Time;
        private AorButton m_DeleteBtn;
        private AorTextIncSprites m_Describel;
        private AorText m_MyRank;
        private AorText m_MyDamage;
        private Transform m_AwardContent;
        private Transform m_RankContent;

        /// <summary>
        /// Filled by RefreshUI when the player's UID is found in the ranking list; while it is
        /// null, the rank and damage lines show the Common_Null text.
        /// </summary>
        private AtkCityAwardRankData m_MyRankData;
        private MailData m_Data;
        public MailData Data
        {
            set
            {
                m_Data = value;
                RefreshUI();
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();
            m_SenderName = transform.Find("Scroll View/Panel/Content/senderPanel/name").GetComponent<AorText>();
            m_Time = transform.Find("Scroll View/Panel/Content/senderPanel/time").GetComponent<AorText>();
            m_DeleteBtn = transform.Find("Scroll View/Panel/Content/senderPanel/delBtn").GetComponent<AorButton>();
            m_Describel = transform.Find("Scroll View/Panel/Content/contentPanel/Panel/describel").GetComponent<AorTextIncSprites>();
            m_MyRank = transform.Find("Scroll View/Panel/Content/contentPanel/Panel/myRankingPanel/Panel/value1").GetComponent<AorText>();
            m_MyDamage = transform.Find("Scroll View/Panel/Content/contentPanel/Panel/myRankingPanel/Panel/value2").GetComponent<AorText>();
            m_AwardContent = transform.Find("Scroll View/Panel/Content/contentPanel/Panel/ziYuanPanel/Panel/Scroll View/Viewport/Content");
            m_RankContent = transform.Find("Scroll View/Panel/Content/contentPanel/Panel/RankingPanel/Panel/content/root");
            m_DeleteBtn.onClick.AddListener(OnDelEvent);
            m_Describel.onHrefClick.AddListener(OnJumpClick);
        }
        private void RefreshUI()
        {
            // Mail from the Sociaty source shows the sender's name; any other source shows the
            // localized System label in red.
            m_SenderName.text = Lang.get("ReadMailWindow_6") +(m_Data.SourceType == MailSourceType.Sociaty?m_Data.SenderName:ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Red,Lang.get("System")));        
            m_Time.text = TimeUtils.GetTimeDescExtra(m_Data.StartTime);            
            m_Describel.text = m_Data.GetDetailThemeFormat(m_Data.m_BattleReportData);
            int personRankingType = GameUtils.RankTypeSConvertToServerType(RankType.AtkCityAwardMail, RankPersonalReferType.AtkCityHurtValue);
            List<RankData> listRanking = RankModel.Inst.GetAtkCityAwardRankData(personRankingType, 1, 100);
            if (listRanking != null && listRanking.Count > 0)
            {
                List<AtkCityAwardRankData> rankList = new List<AtkCityAwardRankData>();
                for (int i = 0; i < listRanking.Count; i++)
                {
                    rankList.Add(listRanking[i] as AtkCityAwardRankData);
                }
                rankList.OrderBy(p => p.HurtValueRatio);                

                int index = 0;
                // The rank is the player's list position plus one; for example, being found at
                // index 2 gives Order 3.
                index = rankList.FindIndex(p => p.UID.ToString() == PlayerModel.Inst.Uid);
                if(index != -1)
                {
                    m_MyRankData = rankList[index];
                    m_MyRankData.Order = index + 1;
                }

                CityRankItem item = null;
                UIUtils.ClearChildren(m_RankContent);
                for (int i = 0; i < rankList.Count; i++)
                {
                    // Copies the loop index so each asynchronous callback reads its own row
                    // instead of the final value of i.
                    int inx = i;
                    ResourceTool.CreatObj(CityAwardReport.CONST_RANK_ITEM, obj =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        // The load can finish after this view is destroyed; Unity's overloaded
                        // null check catches that, and the new object is thrown away rather than
                        // left without a parent.
                        if (this == null || this.gameObject == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }                      

                        obj.transform.SetParent(m_RankContent, false);
                        item = obj.GetComponent<CityRankItem>();
                        item.Data = rankList[inx];

                    }, ELoadType.Default);
                }
            }

            m_MyRank.text = Lang.get("cityAwardReport_04", m_MyRankData == null ? Lang.get("Common_Null") : m_MyRankData.Order.ToString());
            m_MyDamage.text = Lang.get("cityAwardReport_05", m_MyRankData == null ? Lang.get("Common_Null") : m_MyRankData.HurtValueRatio.ToString());



            // The award string from the battle report is parsed into entries, and one icon item is
            // loaded per entry into the cleared award content.
            List<AwardData> awardList = PlayerModel.Inst.ParseAward(m_Data.m_BattleReportData.Award, 1);           
            UIUtils.ClearChildren(m_AwardContent);
            if (awardList.Count > 0) {

                TeamZiYuanItem item = null;
                for (int i = 0; i < awardList.Count; i++)
                {
                    int index = i;
                    ResourceTool.CreatObj(CityAwardReport.CONST_AWARD_ITEM, obj =>
                     {
                         if (obj == null)
                         {
                             return;
                         }
                         if (this == null || this.gameObject == null)
                         {
                             GameObject.Destroy(obj);
                             return;
                         }

                         obj.transform.SetParent(m_AwardContent, false);
                         item = obj.GetComponent<TeamZiYuanItem>();
                         item.Item = awardList[index].GetItemData;

                     }, ELoadType.Default);
                }              
            }
        }

        private void OnJumpClick(string link) {

            // Picks out every number pair in the link that is framed by '(' or '*' on either side,
            // such as '(3,15)' or '*3,15*'. Each match string is passed to the chat model's
            // special-function handler; a link with no such pair does nothing.
            MatchCollection matche = Regex.Matches(link, "[(*][0-9]+?,[0-9]+?[)*]");
            if (matche.Count > 0)
            {
                foreach (Match item in matche)
                {
                    ChatModel.Instance.OnClickSpecFuntion(item.Value);
                }
            }         
        }

        private void OnDelEvent() {

            // A mail whose AttachmentState is 1 is not deleted; a floating tip is shown instead.
            if(m_Data.AttachmentState.Equals(1))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MailItem_1"), 0.5f,0,false);
                return;
            }
            List<MailData> _list = new List<MailData>();
            _list.Add(m_Data);
            // The mail is sent as a one-item list, and once the delete completes that same list
            // object goes to the DeletMail event listeners before the report window closes.
            MailModel.Instance.Delet(_list, () =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.DeletMail, _list);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportWindow);
            });
        }
    }
    
}
