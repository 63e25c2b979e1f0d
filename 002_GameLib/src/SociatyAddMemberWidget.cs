/*
 * Lists the guild members whose TeamID is 0 in a scrolling list, lets the player tick some of
 * them, and sends the ticked ones to the server as new members of one team. SetInfo must supply
 * the team and the info widget before any row is ticked or the player confirms, since the capacity
 * check and the request both read mTeamData. Each row asks isSelect for its tick state and calls
 * EditorMember to toggle it, so editorMemberDatas is the single record of what is ticked. The list
 * is rebuilt from the model on start and on every SociatyMemberUpdate event, and OnDestroy removes
 * that listener.
 */
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatyAddMemberWidget : MonoSwitch
    {
        AorText mTittle;

        AorButton mClose;

        AorButton position;

        AorButton lastLoginTime;

        AorButton level;

        Transform panel;

        MyScrollList myScroll;
        AorButton mSure;
        /// <summary>
        /// The column SelectUpToDown and SelectDownToUp order by; in this class only the position
        /// button assigns it.
        /// </summary>
        SociatySystemView.SortEnum mSortEnum;
        SociatyTeamCreatWindow mCreatWindow;
        AorRawImage mBG;
       /// <summary>
       /// The team that receives the new members; stays null until SetInfo is called.
       /// </summary>
       private SociatyTeamData mTeamData;
        private SociatyTeamMemberInfoWidget mInfoWidget;
        public override void OnAwake()
        {
            base.OnAwake();
            panel = UIUtils.GetChild(transform, "Window");
            mTittle = panel.Find("Background/Txt_Title").GetComponent<AorText>();
            position = panel.Find("root/position").GetComponent<AorButton>();
            mBG = UIUtils.GetChild<AorRawImage>(panel, "Background");
            lastLoginTime = panel.Find("root/lastLoginTime").GetComponent<AorButton>();
            level = panel.Find("root/level").GetComponent<AorButton>();
            myScroll = UIUtils.GetChild<MyScrollList>(panel, "ScrollList");
            mSure = panel.Find("sure").GetComponent<AorButton>();
            mClose = panel.Find("closeBtn").GetComponent<AorButton>();
            mClose.onClick.AddListener(ClsoeClick);
            // Each click on the position header sets position as the sort column and flips its
            // arrow, which lives under Root.
            UIUtils.JustAddOneButtonEvent(position, () =>
            {
                var root = position.transform.Find("Root").GetChild(0);
                mSortEnum = SociatySystemView.SortEnum.position;
                Panel1Sort(root);
            });
            mSure.onClick.AddListener(SureClick);
        }
        /// <summary>
        /// The arrow's name holds the toggle state: for example "0" becomes "1", the arrow is
        /// mirrored vertically, and the list is sorted by SelectDownToUp before the rows are
        /// redrawn.
        /// </summary>
        private void Panel1Sort(Transform root)
        {
            if (root.name == "0")
            {
                root.name = "1";
                root.localScale = new Vector3(1, -1, 1);
                SelectDownToUp();
            }
            else
            {
                root.name = "0";
                root.localScale = new Vector3(1, 1, 1);
                SelectUpToDown();
            }
            InitItem();
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_04", null);
            // Only members whose TeamID is 0 are offered, meaning members not yet in a team.
            for (int i = 0; i < SociatySystemModel.Inst.MySociatyData.MemberList.Count; i++)
            {
                var member = SociatySystemModel.Inst.MySociatyData.MemberList[i];
                if (member.TeamID == 0)
                {
                    memberDatas.Add(member);
                }
            }
            // The list is sorted before InitItem, so the first draw already uses the current sort
            // column.
            SelectUpToDown();
            InitItem();
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyMemberUpdate, RefreshView);
        }
        /// <summary>
        /// Rebuilds the candidate list from the model without re-sorting it, so after an update the
        /// rows follow MemberList order.
        /// </summary>
        void RefreshView(params object[] args)
        {
            memberDatas.Clear();
            for (int i = 0; i < SociatySystemModel.Inst.MySociatyData.MemberList.Count; i++)
            {
                var member = SociatySystemModel.Inst.MySociatyData.MemberList[i];
                if (member.TeamID == 0)
                {
                    memberDatas.Add(member);
                }
            }
            InitItem();
        }
        void ClsoeClick()
        {
            GameObject.Destroy(gameObject);
        }
        /// <summary>
        /// Joins the ticked Uids with commas, e.g. "a" and "b" give "a,b," and then "a,b" after
        /// trimming. An empty selection closes the window without sending anything.
        /// </summary>
        void SureClick()
        {
            string ids = "";
            for (int i = 0; i < editorMemberDatas.Count; i++)
            {
                ids = ids + editorMemberDatas[i].Uid+",";
            }
            if (string.IsNullOrEmpty(ids))
            {
                GameObject.Destroy(gameObject);
                return;
            }

            ids = ids.Substring(0, ids.Length - 1);
            // mTeamData must already be set here; the team id is sent as a string together with
            // the Uid list.
            GameNetBase.getNet<SociatySystemNet>().SociatyAddMember(mTeamData.TeamID.ToString(), ids,
                (arr) =>
                {
                    // The reply is handled only if it is an ErlList of member Uid strings; each
                    // Uid's TeamID is updated in the model.
                    if (typeof(ErlList) == arr.GetType())
                    {
                        ErlList i_arr = arr as ErlList;
                        for (int j = 0; j < i_arr.Value.Length; j++)
                        {
                            var memid = i_arr.Value[j].GetValueString();
                            SociatySystemModel.Inst.MySociatyData.GetMemberByUid(memid).TeamID = mTeamData.TeamID;
                            // The Contains check keeps a Uid from being listed twice in the team's
                            // MemberDatas.
                            if (!SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mTeamData.TeamID].MemberDatas.Contains(memid))
                                SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mTeamData.TeamID].MemberDatas.Add(memid);
                        }

                        Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);
                        mInfoWidget.UpdateTeamData();
                    }
                    // The window closes whatever the reply type is, even when the model was not
                    // updated.
                    GameObject.Destroy(gameObject);
                });
        }
        List<SociatyMemberData> memberDatas = new List<SociatyMemberData>();
        /// <summary>
        /// While true, InitItem rebuilds the scroll list with the current count instead of only
        /// refreshing the visible rows.
        /// </summary>
        private bool isInit = true;
        string itemPath = "TSUprefabs/SociatySystemView/Item/SociatyAddTeamMemberItem";
        void InitItem()
        {
            if (isInit)
            {
                // The row callback reads the memberDatas field by index when it runs, so it sees
                // the list that the sort methods assigned last.
                myScroll.StartUpdataDragInfo(memberDatas.Count, (tra, index) => {
                    var item = tra.GetComponent<SociatyAddTeamMemberItem>();
                    item.InitData(memberDatas[index],this);
                },itemPath);
            } else
            {
                myScroll.RefreshAllShowItem();
            }
        }
        public void SetInfo(SociatyTeamData teamData,SociatyTeamMemberInfoWidget infoWidget)
        {
            mInfoWidget = infoWidget;
            mTeamData = teamData;
        }
        public List<SociatyMemberData> editorMemberDatas = new List<SociatyMemberData>();
        /// <summary>
        /// Matches by Uid rather than by reference, so a row keeps its tick after the list is
        /// rebuilt from new model objects.
        /// </summary>
        public bool isSelect(SociatyMemberData data )
        {
            SociatyMemberData matchData = null;
            matchData = editorMemberDatas.Find(d => d.Uid.Equals(data.Uid));
            return matchData != null;
        }
        /// <summary>
        /// Toggles one member in the selection and runs call only when the selection actually
        /// changed.
        /// </summary>
        public void EditorMember(SociatyMemberData data ,CallBack call)
        {
            SociatyMemberData matchData = null;
            matchData = editorMemberDatas.Find(d => d.Uid.Equals(data.Uid));
            if (matchData != null)
            {
                editorMemberDatas.Remove(data);
            }
            else
            {
                // Counts current members, ticked members and this one: with 3 in the team, 1
                // ticked and a maximum of 5, 3+1+1=5 is allowed, but with 2 ticked 3+2+1=6 shows
                // the tip and returns.
                if (mTeamData.MemberDatas.Count + editorMemberDatas.Count+1 > mTeamData.MaxMemberCount)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTeamTips1"));
                    return;
                }
                editorMemberDatas.Add(data);
             }
            // Reached only after an add or a remove, so the row's tick flips only when the
            // selection really changed.
            if(call!=null)
            {
                call();
            }
        }
        void SelectUpToDown()
        {
            if (null == memberDatas)
                return;
            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    // Position ascending, then online, level and contribution each from high to
                    // low.
                    memberDatas = memberDatas.OrderBy(v => v.Position).
                           ThenByDescending(v => v.onLine).
                           ThenByDescending(v => v.Level).
                           ThenByDescending(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberDatas = memberDatas.OrderByDescending(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    memberDatas = memberDatas.OrderByDescending(v => v.onLine).ToList();
                    break;
                // Contribution sorting leaves the current order unchanged.
                case SociatySystemView.SortEnum.contribution:
                    break;
                default:
                    break;
            }

        }

        void SelectDownToUp()
        {
            if (null == memberDatas)
                return;
            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    // The exact reverse of SelectUpToDown: position from high to low, then online,
                    // level and contribution each from low to high.
                    memberDatas = memberDatas.OrderByDescending(v => v.Position).
                            ThenBy(v => v.onLine).
                            ThenBy(v => v.Level).
                            ThenBy(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberDatas = memberDatas.OrderBy(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    memberDatas = memberDatas.OrderBy(v => v.onLine).ToList();
                    break;
                case SociatySystemView.SortEnum.contribution:
                    break;
                default:
                    break;
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the SociatyMemberUpdate listener so the model event no longer calls
            // RefreshView on a destroyed widget.
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyMemberUpdate, RefreshView);
            GameObject.Destroy(gameObject);
        }

    }
}
