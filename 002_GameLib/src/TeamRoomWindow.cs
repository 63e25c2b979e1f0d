/*
 * Shows the room of one team, chosen by the team UID passed as the first start argument when the
 * window opens. Each refresh fetches that team's TeamInfo again from TeamMangement and redraws the
 * target, level limit, auto-start flag, member list and power. Team events for the same UID either
 * refresh the window or close it. Captain-only controls stay usable only while the team state is
 * JiJieZhong. Button handlers send TeamNet requests, using the Magic* variants when the team is a
 * DragonHoleTeamInfo, and refresh or close the window in their callbacks. The file also holds
 * TeamMateSort, a comparer that puts the captain first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using GameLib;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.GUI.AorUI;
using HonorFore.App;
using HonorFore.Utils;
using HonorFore.GUI;
using HonorCore;
using HonorCore.Config;
using DG.Tweening;
using BattleSystem;


namespace GameLib
{
    public class TeamRoomWindow : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        /// <summary>
        /// InvitCD must be greater than this before an invite is sent. The same number is passed
        /// into the Team_25 message shown when it is not.
        /// </summary>
        const int CONST_INVIT_TIME = 8;
        AorText m_Title;

        TeamTargetItem m_TargetItem;
        AorInputField m_LvInputField;
        AorButton m_SubBtn;
        AorButton m_AddBtn;
        AorButton m_WarToggle;
        GameObject m_Checkmark;
        AorButton m_IvitationBtn;
        MyScrollList m_ScrollList;
        AorButton m_DissolveBtn;
        AorText m_TeamPower;
        AorButton m_WarBtn;
        AorButton m_CloseBtn;
        Transform mLvPanel;
        Transform mWarSettingTran;
        AorText mLeftDesc;
        
        Transform mTran;
        string m_TeamUID;
        TeamInfo m_Info;
        List<TeammateInfo> m_MateInfoList;

        public static TeamRoomWindow View
        {
            get { return m_View; }
        }
        /// <summary>
        /// Set at the end of OnAwake and cleared in OnDestroy, so it is null whenever no live room
        /// window exists. Other code reaches the open window through View.
        /// </summary>
        static TeamRoomWindow m_View;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;

            // Every path below must match the prefab hierarchy. If a child is missing, Find
            // returns null and the chained GetComponent call throws.
            m_Title = mTran.Find("root/title/Txt_Title").GetComponent<AorText>();
                   
            m_TargetItem = mTran.Find("root/content/leftInfo/targetInfo").GetComponent<TeamTargetItem>();
            mLvPanel = (mTran.Find("root/content/leftInfo/lvPanel"));
            m_LvInputField = mTran.Find("root/content/leftInfo/lvPanel/Panel/ChooseCount").GetComponent<AorInputField>();
            m_SubBtn = mTran.Find("root/content/leftInfo/lvPanel/Panel/Btn_Sub").GetComponent<AorButton>();
            m_AddBtn = mTran.Find("root/content/leftInfo/lvPanel/Panel/Btn_Add").GetComponent<AorButton>();
            mWarSettingTran = (mTran.Find("root/content/leftInfo/WarSetting"));
            m_WarToggle = mTran.Find("root/content/leftInfo/WarSetting/Toggle").GetComponent<AorButton>();
            m_Checkmark = mTran.Find("root/content/leftInfo/WarSetting/Toggle/Background/Checkmark").gameObject;
            m_IvitationBtn = mTran.Find("root/content/leftInfo/InvitationBtn").GetComponent<AorButton>();
            m_ScrollList = mTran.Find("root/content/rightInfo/ScrollList").GetComponent<MyScrollList>();
            
            m_DissolveBtn = mTran.Find("root/downPanel/BtnPanel/DissolveBtn").GetComponent<AorButton>();
            m_TeamPower = mTran.Find("root/downPanel/power/value").GetComponent<AorText>();
            m_WarBtn = mTran.Find("root/downPanel/BtnPanel/WarBtn").GetComponent<AorButton>();
            m_CloseBtn = mTran.Find("root/closeBtn").GetComponent<AorButton>();

            mLeftDesc = UIUtils.GetChild<AorText>(mTran, "root/content/leftInfo/Desc");

            m_SubBtn.onClick.AddListener(SubBtnClick);
            m_AddBtn.onClick.AddListener(AddBtnClick);
            m_WarToggle.onClick.AddListener(OnToggleChenge);
            m_IvitationBtn.onClick.AddListener(IvitationBtnClilck);
            m_DissolveBtn.onClick.AddListener(DissolveBtnClick);
            m_WarBtn.onClick.AddListener(WarBtnClick);
            m_CloseBtn.onClick.AddListener(CloseWindow);

            m_View = this;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The team UID is the first start argument given for this window type. It must be a
            // string; anything else makes the cast yield null and the team lookup fails.
            m_TeamUID = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.TeamRoomWindow)[0] as string;
            // RefreshUI runs before the events are registered, and it may close the window at once
            // if the team no longer exists.
            RefreshUI();
            InitEvent();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handlers here stops TeamMangement from calling back into a destroyed
            // window. The event IDs and delegates must match those added in InitEvent.
            m_View = null;
            DisableEvent();
        }

        void InitEvent()
        {
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Change, RefreshByEvent);
            // Disbanding and leaving share one handler, because both simply close the room.
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Disbanded, DisBandedByEvent);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Leave, DisBandedByEvent);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_State, TeamStateChengEvent);
        }

        void DisableEvent()
        {
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Change, RefreshByEvent);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Disbanded, DisBandedByEvent);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Leave, DisBandedByEvent);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_State, TeamStateChengEvent);
        }

        void RefreshUI()
        {           
            // The team is looked up again on every refresh, so the window always draws the current
            // TeamInfo held by TeamMangement rather than a copy kept since it opened.
            m_Info = TeamMangement.Instance.GetTeamByTeamUID(m_TeamUID);

            // If the team is gone (disbanded, or this player removed), the window closes instead
            // of drawing.
            if (m_Info == null)
            {
                CloseWindow();
                return;
            }

            m_MateInfoList = m_Info.AllTeammate;
            
            bool isCaptain = m_Info.IsCaptain;


            // Dragon hole teams show a fixed description and hide the auto-start and level-limit
            // panels. Other teams leave these objects in whatever state they already have.
            if (m_Info is DragonHoleTeamInfo)
            {
                mLeftDesc.gameObject.SetActive(true);
                mLeftDesc.text = Lang.get("MagicDragonHole_TeamRoom_Desc");              
                mWarSettingTran.gameObject.SetActive(false);

                mLvPanel.gameObject.SetActive(false);
            }

            // The title is filled with the current and maximum member counts, for example 3 and 5.
            m_Title.text = Lang.get("Team_21", m_Info.CurrentTeammateNum, m_Info.MaxPlayerNum);
            m_TargetItem.Data = m_Info;
            //战斗开启时屏蔽
            m_LvInputField.text = m_Info.PlayerLvLimit.ToString();
            // Editing controls need both conditions: the player is captain and the team state is
            // still JiJieZhong. Once the state changes, the controls become read-only or are
            // hidden.
            bool isShow = m_Info.State == TeamState.JiJieZhong;
            m_LvInputField.interactable = isCaptain && isShow;
            m_SubBtn.gameObject.SetActive(isCaptain && isShow);
            m_AddBtn.gameObject.SetActive(isCaptain && isShow);
            m_WarToggle.interactable = isCaptain && isShow;
            m_Checkmark.SetActive(m_Info.IsAutoStart);
            m_IvitationBtn.gameObject.SetActive(isCaptain && isShow);
            RefreshInvitBtn();

            // The same button serves both roles. Captains see the Team_16 label and other members
            // see Team_20, and the click handler chooses between the two confirm texts in the same
            // way.
            m_DissolveBtn.GetComponentInChildren<AorText>().text = isCaptain ? Lang.get("Team_16") : Lang.get("Team_20");
            m_DissolveBtn.gameObject.SetActive(isShow);
            m_TeamPower.text = Lang.get("Team_17", m_Info.Power);
            m_WarBtn.gameObject.SetActive(isCaptain && isShow);

            // The list builds one TeammateItem row per member from the given prefab path and fills
            // each row through RefreshTeammateItem.
            m_ScrollList.StartUpdataDragInfo(m_MateInfoList.Count, RefreshTeammateItem, "TSUprefabs/TeamRoomWindow/TeammateItem");            
        }

        void RefreshInvitBtn()
        {
            if (TeamMangement.Instance.InvitCD <= 30)
            {
                StartCoroutine(UIUtils.DelayRun(() =>
                {
                    if (this == null || gameObject == null)
                        return;
                        

                }, 30 - TeamMangement.Instance.InvitCD));
            }
        }

        void DisBandedByEvent(params System.Object[] args)
        {
            // Events carry the team UID in args[0]. Events for other teams, or with a non-string
            // first argument, fail this comparison and are ignored.
            if (args[0] as string == m_TeamUID)
            {
                CloseWindow();
            }
        }

        void RefreshByEvent(params System.Object[] args)
        {
            if (args[0] as string == m_TeamUID)
            {
                RefreshUI();
            }
        }

        TeammateItem m_TempItem;
        /// <summary>
        /// The index comes from the scroll list. It must stay below the member count given in the
        /// last RefreshUI, because it indexes the list captured at that same call.
        /// </summary>
        void RefreshTeammateItem(Transform tran, int index)
        {
            m_TempItem = tran.GetComponent<TeammateItem>();
            m_TempItem.Init(m_Info, m_MateInfoList[index], m_Info.IsCaptain);
        }

        void TeamStateChengEvent(params System.Object[] args)
        {
            if (args[0] as string == m_TeamUID)
            {
                // The team is re-fetched so that a team which has left JiJieZhong, or has
                // disappeared, closes the room; otherwise the window redraws.
                m_Info = TeamMangement.Instance.GetTeamByTeamUID(m_TeamUID);
                if (m_Info == null || m_Info.State != TeamState.JiJieZhong)
                {
                    CloseWindow();
                    return;
                }
                RefreshUI();
            }
        }

        //----------------------------Item事件------------------------------
        
        public void RemoveTeammate(string Uid)
        {
            // The state is checked only before the confirm dialog opens, not again when the player
            // confirms. The member's name for the prompt is looked up by UID.
            if (m_Info.State != TeamState.JiJieZhong)
                return;
            PopViewManager.Instance.ShowConfirmView2(Lang.get("Team_63", m_Info.GetMateInfoByUID(Uid).TeamateData.Name), "", "", false, (object[] arg) =>
            {
                if (m_Info is DragonHoleTeamInfo)
                {
                    // Dragon hole teams are kicked through their own request. Both kick paths
                    // redraw the window once the reply arrives.
                    GameNetBase.getNet<TeamNet>().MagicTeamKick(m_Info.TeamUID, Uid, delegate
                    {
                        RefreshUI();
                    });
                }
                else
                {
                    GameNetBase.getNet<TeamNet>().TeamKick(m_Info.TeamUID, Uid, delegate
                    {
                        RefreshUI();
                    });
                }
            }, null);
        }

        //----------------------------中间事件------------------------------
        void SubBtnClick()
        {
            if (m_Info.State != TeamState.JiJieZhong || !m_Info.IsCaptain)
                return;

            // The level limit is read back from the input field and may not drop below
            // PlayerMainLv. For example, with the field at 30 and PlayerMainLv at 30, the value 29
            // is rejected and nothing changes. Only the local PlayerLvLimit is updated; no request
            // is sent here.
            int lv = StringUtils.Str2Int(m_LvInputField.text);
            lv--;
            if (lv >= m_Info.PlayerMainLv)
            {
                m_LvInputField.text = lv.ToString();
                m_Info.PlayerLvLimit = lv;
            }
        }

        void AddBtnClick()
        {
            if (m_Info.State != TeamState.JiJieZhong || !m_Info.IsCaptain)
                return;

            // The upper bound is PlayerModel.Inst.MaxLv. For example, with MaxLv at 60 and the
            // field at 60, the value 61 is rejected.
            int lv = StringUtils.Str2Int(m_LvInputField.text);
            lv++;
            if (lv <= PlayerModel.Inst.MaxLv)
            {
                m_LvInputField.text = lv.ToString();
                m_Info.PlayerLvLimit = lv;
            }
        }

        void OnToggleChenge()
        {
            if (m_Info.State != TeamState.JiJieZhong || !m_Info.IsCaptain)
                return;

            // The checkmark and the local flag flip before the request is sent. The callback's
            // RefreshUI then redraws from the TeamInfo that TeamMangement holds.
            m_Checkmark.SetActive(!m_Info.IsAutoStart);
            m_Info.IsAutoStart = !m_Info.IsAutoStart;
            GameNetBase.getNet<TeamNet>().TeamSetAutoMarch(m_Info.TeamUID, m_Info.IsAutoStart, delegate
            {
                RefreshUI();
            });
        }

        void IvitationBtnClilck()
        {
            // Invites are blocked when the team is already full, as well as outside JiJieZhong or
            // for a non-captain.
            if (m_Info.State != TeamState.JiJieZhong || !m_Info.IsCaptain || m_Info.IsMaxPlayer)
                return;

            // For example, with InvitCD at 5 no request is sent and the Team_25 message is shown
            // with 8. With InvitCD at 9, the invite goes out and a success message follows the
            // reply.
            if (TeamMangement.Instance.InvitCD > CONST_INVIT_TIME)
            {
               
                if (m_Info is DragonHoleTeamInfo)
                {
                    GameNetBase.getNet<TeamNet>().MagicTeamInvite(m_Info.TeamUID, delegate 
                    {
                        RefreshUI();
                        PopViewManager.Instance.ShowFloatView(Lang.get("Team_67"), 0.5f, 0, false);
                    });
                }
                else
                {
                    GameNetBase.getNet<TeamNet>().TeamInvite(m_Info.TeamUID, delegate
                    {
                        RefreshUI();
                        PopViewManager.Instance.ShowFloatView(Lang.get("Team_67"), 0.5f, 0, false);
                    });
                }
            }
            else
            {
             
                PopViewManager.Instance.ShowFloatView(Lang.get("Team_25", CONST_INVIT_TIME), 0.5f, 0, false);
            }
        }

        void DissolveBtnClick()
        {
            // Outside JiJieZhong the player cannot leave from here. A role-specific message
            // (Team_56 for captains, Team_73 for others) explains why.
            if (m_Info.State != TeamState.JiJieZhong)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get(m_Info.IsCaptain ? "Team_56" : "Team_73"), 0.5f, 0, false);
                return;
            }
            // After confirmation the player exits through the request that matches the team type,
            // and the room closes only when that request's callback runs.
            if (m_Info is DragonHoleTeamInfo)
            {
                PopViewManager.Instance.ShowConfirmView2(Lang.get(m_Info.IsCaptain ? "Team_59" : "Team_60"), "", "", false, (object[] arg) =>
                {
                    GameNetBase.getNet<TeamNet>().MagicDragonTeamExit(m_Info.TeamUID, delegate
                    {
                        CloseWindow();
                    });
                },null);
            }
            else
            {
                PopViewManager.Instance.ShowConfirmView2(Lang.get(m_Info.IsCaptain ? "Team_59" : "Team_60"), "", "", false, (object[] arg) =>
                {
                    GameNetBase.getNet<TeamNet>().TeamExit(m_Info.TeamUID, delegate
                    {
                        CloseWindow();
                    });
                }, null);
            }
           
        }

        void WarBtnClick()
        {
            if (m_Info.State != TeamState.JiJieZhong || !m_Info.IsCaptain)
                return;
            // IsCanLockTeam(true) decides whether the march may start. The check runs after the
            // role and state checks.
            if (!m_Info.IsCanLockTeam(true))
                return;

            if (m_Info is DragonHoleTeamInfo)
            {
                // On a successful march a dragon hole team shows its floor number. Both branches
                // then close every window except the current stage.
                GameNetBase.getNet<TeamNet>().MagicTeamMarch(m_Info.TeamUID, delegate
                {
                    DragonHoleTeamInfo info = m_Info as DragonHoleTeamInfo;
                    PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragonHole_Item_Desc7", info.floor), 0.5f, 0, false);
                    ShowWindowManager.Instance.CloseAllWindowUIExcept(ShowWindowManager.Instance.CurrentStage);
                });
            }
            else
            {
                GameNetBase.getNet<TeamNet>().TeamMarch(m_Info.TeamUID, delegate
                {
                    ShowWindowManager.Instance.CloseAllWindowUIExcept(ShowWindowManager.Instance.CurrentStage);
                });
            }
        }

        void CloseWindow()
        {
            // Closing goes through ShowWindowManager by window type rather than destroying this
            // object directly.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TeamRoomWindow);
        }
    }


    //队伍排序
    public class TeamMateSort : Comparer<TeammateInfo>
    {
        /// <summary>
        /// Sorts the captain ahead of everyone else. Two non-captains compare as equal, so this
        /// comparer gives them no order of its own.
        /// </summary>
        public override int Compare(TeammateInfo x, TeammateInfo y)
        {
            //x在y前
            if (x.IsCaptain)
                return -1;
            
            if (y.IsCaptain)
                return 1;

            return 0;
        }
    }
    
}
