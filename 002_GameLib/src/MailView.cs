/*
 * Shows the player's mail in three tabs (battle reports, system and normal mail) and supports
 * per-tab selection, select-all, bulk delete and mark-as-read. OnStart caches the widgets, builds
 * one selection list per integer key and sets up the tab icons. It then asks the server for mail
 * and/or battle reports if the model says they are needed, and builds the list once the replies
 * arrive. Selection and deletion go through global events. Toggling a mail or pressing select-all
 * dispatches SelectedMail, which this window's handler applies to SelectedList. A successful
 * delete dispatches DeletMail, which prunes the selection and rebuilds the list. The listeners
 * added at the end of OnStart are removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Net.Erl;
using HonorFore.App;

namespace GameLib
{
    public class MailView : AorWindowBase
    {
        /// <summary>
        /// Holds one selection list per key, from 0 up to MailType.end's integer value, filled in
        /// OnStart. SelectedList is only ever assigned one of these lists here, so editing
        /// SelectedList edits the stored entry in place.
        /// </summary>
        public Dictionary<int, List<MailData>> m_SelectedDic = new Dictionary<int, List<MailData>>();
        private MyScrollList scrollList;

        /// <summary>
        /// Holds the mail now on screen, as returned by MailModel for m_currentMailBtnType.
        /// RefreshListPanel replaces it, and RefreshItem and ShowCount index into it.
        /// </summary>
        private List<MailData> nowDataList;//刷新列表

        public List<MailData> SelectedList;

        /// <summary>
        /// Drives the select-all hook icon. RefreshListPanel and SelectedMail keep it equal to
        /// "every displayed mail is selected", and BtnSelectAll flips it.
        /// </summary>
        private bool IsSelectedAll;
        private PageTagManager m_PageTagManager;
        private Text m_tittle;
        private MailType m_currentMailBtnType = MailType.BattleReport;
        private AorButton m_btnSelectAll;
        private Transform m_panel;
        private AorButton m_BtnDeletSelected;
        private AorButton m_BtnReaded;

        private Text m_Count;
        private Transform m_Transform;

        /// <summary>
        /// Holds the tab index from the last OnTagChange. It stays 0 until the first tab change.
        /// </summary>
        private int m_Index;
        /// <summary>
        /// 用于服务器推跳转邮件打开界面时，自动查看邮件
        /// </summary>
        private long firstOpenUid = 0;


        protected override void OnStart()
        {
            base.OnStart();

           

            m_Transform =transform;

            AorWindowBase awb = GetComponent<AorWindowBase>();

            // StartArgs[0] must be a boxed long, because the unboxing cast on the next line throws
            // InvalidCastException for any other boxed type, such as an int.
            if (awb.StartArgs != null && awb.StartArgs.Length > 0)
            {
                firstOpenUid = (long)awb.StartArgs[0];

            }


            Transform closeBtn = m_Transform.Find("Window#/closeBtn");
            AorButton closeBtnAB = closeBtn.GetComponent<AorButton>();
            closeBtnAB.onClick.AddListener(
            delegate
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MailView, null);
            });
            m_tittle = m_Transform.Find("Window#/title/Tittle/Text").GetComponent<Text>();
            m_tittle.text = Lang.get("BattleReport");
            m_panel = m_Transform.Find("Window#/Panel");
            m_Count = m_Transform.Find("Window#/CountBack/Count").GetComponent<Text>();
            m_btnSelectAll = m_panel.Find("BtnSelectAll").GetComponent<AorButton>();
            m_BtnDeletSelected = m_panel.Find("BtnDelet").GetComponent<AorButton>();
            m_BtnReaded = m_panel.Find("BtnReaded").GetComponent<AorButton>();

            

            UIUtils.JustAddOneButtonEvent(m_btnSelectAll, BtnSelectAll);
            UIUtils.JustAddOneButtonEvent(m_BtnDeletSelected, BtnDeletSelected);
            UIUtils.JustAddOneButtonEvent(m_BtnReaded, BtnReaded);
            // An enum's GetHashCode returns its underlying integer value, so this loop creates
            // keys 0 through one less than end's value.
            for (int i = 0; i < MailType.end.GetHashCode(); i++)
            {
                m_SelectedDic.Add(i, new List<MailData>());
            }
            // The view starts on BattleReport, so the selection list starts as that type's entry.
            SelectedList = m_SelectedDic[m_currentMailBtnType.GetHashCode()];
            scrollList = m_Transform.Find("Window#/Scroll").GetComponent<MyScrollList>();
            // The tabs carry no text, only icons. The three icon names go in the order report,
            // system, sociaty, which OnTagChange maps to tab indexes 0, 1 and 2.
            List<string> tabLabels = new List<string>() { "", "", "" };
            List<string> normalNameList = new List<string>() 
            {
                GameUtils.GetTagIconName(TagIconType.ReportMail, TagState.UnSelect), 
                GameUtils.GetTagIconName(TagIconType.SystemMail, TagState.UnSelect),
                 GameUtils.GetTagIconName(TagIconType.SociatyMail, TagState.UnSelect)
            }; 
            List<string> selectNameList = new List<string>()
            {
                 GameUtils.GetTagIconName(TagIconType.ReportMail, TagState.Select), 
                GameUtils.GetTagIconName(TagIconType.SystemMail, TagState.Select),
                GameUtils.GetTagIconName(TagIconType.SociatyMail, TagState.Select),
            };

            m_PageTagManager = UIUtils.GetChild<PageTagManager>(this.transform, "Window#/Tab/RightPageTagPref", true);
            m_PageTagManager.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";

            m_PageTagManager.InitData(tabLabels, normalNameList, selectNameList, OnTagChange, null, new Vector2(0, -100), m_currentMailBtnType.GetHashCode(), false,
                 "Atlas/NewTagIcon/NewTagIconAtlas_RGB");

            // Each request sends the model's highest known uid as a string. When both kinds of
            // data are needed, battle reports are requested inside the mail callback, so
            // RefreshListPanel runs once, after both replies.
            if (MailModel.Instance.NeedRequesMail && MailModel.Instance.NeedRequesBattleReport)
            {

                GameNetBase.getNet<MailNet>().GetAllMail(MailModel.Instance.MailMaxUid.ToString(), new HonorCore.Misc.CallBack(delegate
                {
                    GameNetBase.getNet<BattleReportNet>().GetAllReports(MailModel.Instance.BattleReportMaxUid.ToString(),
                         new HonorCore.Misc.CallBack(RefreshListPanel));
                }));
            }
            else if (MailModel.Instance.NeedRequesMail && !MailModel.Instance.NeedRequesBattleReport)
            {

                GameNetBase.getNet<MailNet>().GetAllMail(MailModel.Instance.MailMaxUid.ToString(), new HonorCore.Misc.CallBack(RefreshListPanel));
            }
            else if (!MailModel.Instance.NeedRequesMail && MailModel.Instance.NeedRequesBattleReport)
            {
                GameNetBase.getNet<BattleReportNet>().GetAllReports(MailModel.Instance.BattleReportMaxUid.ToString(),
                    new HonorCore.Misc.CallBack(RefreshListPanel));
            }
            else
            {
                RefreshListPanel();
            }

            // Other windows dispatch these same events too, for example ReadMailWindow after a
            // delete, so this list stays in step with actions taken there.
            Main.Inst.GlobalEvent.AddEvent(eName.DeletMail, DeletMail);
            Main.Inst.GlobalEvent.AddEvent(eName.SelectedMail, SelectedMail);
            Main.Inst.GlobalEvent.AddEvent(eName.ReadMail, ReadMail);
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void BtnSelectAll()
        {
            // Clears the selection, then dispatches SelectedMail for every displayed mail with the
            // new state, and this window's own handler rebuilds SelectedList from those events.
            // For example, with 3 mails and none selected, one press adds all 3. A second press
            // clears the list, and the 3 deselect events find nothing left to remove.
            IsSelectedAll = !IsSelectedAll;
            m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);
            SelectedList.Clear();
            for (int i = 0; i < nowDataList.Count; i++)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.SelectedMail, nowDataList[i], IsSelectedAll);
            }
        }

        /// <summary>
        /// 删除选中
        /// </summary>
        private void BtnDeletSelected()
        {
            
            // Both bulk actions refuse to run on an empty selection and show the same message.
            if (SelectedList.Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MailView_4"));
                return;
            }
            // Counts selected mails whose AttachmentState is 1 (claimable). If any exist, the
            // whole delete is refused and the message includes the count, for example "...2..."
            // when two such mails are selected.
            int haveAttarmentNum = 0;
            for (int i = 0; i < SelectedList.Count; i++)
            {
                if (SelectedList[i].AttachmentState.Equals(1))
                {
                    haveAttarmentNum++;
                }
            }


            if (haveAttarmentNum > 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MailView_5") + haveAttarmentNum + Lang.get("MailView_6"));
                return;
            }

            // Runs only after the model reports success. DeletMail is dispatched before the
            // selection is cleared so that every listener still receives the deleted mails. The
            // select-all hook is then reset.
            MailModel.Instance.Delet(SelectedList, delegate()
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.DeletMail, SelectedList);
                SelectedList.Clear();
                IsSelectedAll = false;
                m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);
                PopViewManager.Instance.ShowFloatView(Lang.get("MailView_7"));
            });
        }

        /// <summary>
        /// 标记已读
        /// </summary>
        private void BtnReaded()
        {
            if (SelectedList.Count.Equals(0))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MailView_4"));
                return;
            }

            // No callback is passed, so the selection is cleared and the list rebuilt right away,
            // without waiting for any reply.
            MailModel.Instance.SetReaded(SelectedList, null);
            m_SelectedDic[m_Index].Clear();
            SelectedList.Clear();
            RefreshListPanel();
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void RefreshListPanel()
        {
            // Expects at least three tab objects, in the order report, system, normal, and gives
            // each tab a red-point badge of the matching mail type.
            List<GameObject> btnList = m_PageTagManager.GetTagObjects();

            for (int i = 0; i < 3; i++)
            {
                RedPointPref redPointPref = UIUtils.GetChild<RedPointPref>(btnList[i], "RedPointPref", true);
                if (i == 0)
                {
                    redPointPref.Init(RedPointType.Mail_BattleReport);
                }
                else if (i == 1)
                {
                    redPointPref.Init(RedPointType.Mail_System);
                }
                else
                {
                    redPointPref.Init(RedPointType.Mail_Normal);
                }
            }
            nowDataList = MailModel.Instance.GetMailListByType(m_currentMailBtnType);

            // The select-all state is true only when there is at least one mail and every mail is
            // selected. An empty tab gives false even though 0 selected equals 0 shown.
            IsSelectedAll = nowDataList.Count != 0 && SelectedList.Count.Equals(nowDataList.Count);
            m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);
            // Rebuilds the scroll view with one row per mail from the given prefab path.
            // RefreshItem fills each row as it is laid out.
            scrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/MailView/MailItem", 0,null,null,true);
            ShowCount();
        }
        /// <summary>
        /// Counts the read mails and passes unread and total to the localized format. For example,
        /// 5 mails with 2 read pass 3 and 5.
        /// </summary>
        public void ShowCount()
        {
            int Total = 0;
            for (int i = 0; i < nowDataList.Count; i++)
            {
                if (nowDataList[i].Readed)
                {
                    Total++;
                }
            }
            m_Count.text = Lang.get("Common_Num_1", nowDataList.Count-Total, nowDataList.Count);
        }

        private void RefreshItem(Transform t, int index)
        {
            MailItem mailItem = t.GetComponent<MailItem>();
            // The second argument tells the row whether its mail is in the current tab's
            // selection, so checkmarks survive scrolling and rebuilds.
            mailItem.InitView(nowDataList[index],SelectedList.Contains(nowDataList[index]));
            // The pending mail opens only when its row is actually built, and it is cleared
            // afterwards so a later rebuild does not reopen it.
            if (firstOpenUid != 0 && firstOpenUid == nowDataList[index].Uid)
            {
                mailItem.OnRead();
                firstOpenUid = 0;
            }
        }

        /// <summary>
        /// Tab index 0 maps to BattleReport, 1 to System and 2 to Normal. Any other index keeps the
        /// previous type and title but still switches m_Index and the selection list.
        /// </summary>
        private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            if (index == 0)
            {
                m_tittle.text = Lang.get("BattleReport");
                m_currentMailBtnType = MailType.BattleReport;
            }
            else if (index == 1)
            {
                m_tittle.text = Lang.get("System");
                m_currentMailBtnType = MailType.System;
            }
            else if (index == 2)
            {
                m_tittle.text = Lang.get("Normal");
                m_currentMailBtnType = MailType.Normal;
            }
            m_Index = index;
            // Each tab keeps its own selection, so returning to a tab restores what was selected
            // there.
            SelectedList = m_SelectedDic[index];
            RefreshListPanel();

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.DeletMail, DeletMail);
            Main.Inst.GlobalEvent.RemoveEvent(eName.SelectedMail, SelectedMail);
            Main.Inst.GlobalEvent.RemoveEvent(eName.ReadMail, ReadMail);
        }
        private void DeletMail(params object[] args)
        {
            // Expects args[0] to be the list of deleted mails. If it is not a List<MailData>, the
            // `as` cast gives null and nothing happens.
            List<MailData> mList= args[0] as List<MailData>;
            if (null != SelectedList && null != mList)
            {
                for (int i = 0; i < mList.Count; i++)
                {
                    if (SelectedList.Contains(mList[i]))
                    {
                        SelectedList.Remove(mList[i]);
                    }

                }
                // Rebuilds from the model, which no longer returns the deleted mails after a
                // successful delete.
                RefreshListPanel();
            }
        }
        private void SelectedMail(params object[] args)
        {
            // Expects args[0] to be the mail and args[1] a boxed bool. The bool cast throws if the
            // second argument is missing or of another type.
            MailData mailData = args[0] as MailData;
            bool IsSelec = (bool)args[1];
            if (IsSelec)
            {
                // The Contains check keeps duplicates out of the selection. When the count reaches
                // the number displayed, select-all turns on, for example selecting the 4th of 4
                // mails.
                if (!SelectedList.Contains(mailData))
                {
                    SelectedList.Add(mailData);
                    if (SelectedList.Count.Equals(nowDataList.Count))
                    {
                        IsSelectedAll = true;
                    }
                }
            }
            else
            {
                // Deselecting clears select-all whenever the counts no longer match, for example 3
                // of 4 selected.
                SelectedList.Remove(mailData);
                if (!SelectedList.Count.Equals(nowDataList.Count))
                {
                    IsSelectedAll = false;//有未选中，全选按钮取消
                }
            }
            m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);
        }
        /// <summary>
        /// Handles a read event by recounting the unread total only. The list itself is not
        /// rebuilt.
        /// </summary>
        private void ReadMail(params object[] args)
        {
            ShowCount();
        }

    }

}
