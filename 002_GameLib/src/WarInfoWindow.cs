/*
 * Presents the player's formations, with a scrolling list on the left and, on the right, the
 * selected formation's stats, its heroes and a group of action buttons. The formation list comes
 * from FormationManager, and RefreshUI rebuilds everything from it around a clamped selection
 * index. Setting ChooseData also swaps in that formation's hero list. Three global events reload
 * the list and call RefreshUI, and a queue-delete event can close an army tip window; OnDestroy
 * removes all four subscriptions and clears the static View. Button clicks arrive through
 * WarBtnClickEvent and go to per-action handlers. These handlers find the formation's MapArmyData
 * through its message queue entry or find its team, then issue map, team or network calls, several
 * of which refresh the window when they complete.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorFore.App;
using HonorCore.Enent;
using UnityEngine.UI;
using HonorFore.Asset;

/// <summary>
/// 作 用:军队预览界面
/// </summary>
namespace GameLib
{
    public class WarInfoWindow : AorWindowBase
    {
        /// <summary>
        /// 左侧滚动列表
        /// </summary>
        private MyScrollList m_WarInfoList;
        /// <summary>
        /// 战力
        /// </summary>
        private AorText m_PowerValue;
        /// <summary>
        /// 负重
        /// </summary>
        private AorText m_LoadValue;
        /// <summary>
        /// 兵力
        /// </summary>
        private AorText m_ForceValue;
        /// <summary>
        /// 运输数量
        /// </summary>
        private AorText m_TransportValue;
        /// <summary>
        /// 伙伴滚动列表
        /// </summary>
        private MyScrollList m_WarHeroList;
        /// <summary>
        /// 按钮组件队列
        /// </summary>
        private WarBtn[] m_WarBtns;
        private GameObject m_BtnGroup;
        /// <summary>
        /// 队列数据队列
        /// </summary>
        private List<FormationData> m_DataList;
        /// <summary>
        /// 当前选中数据
        /// </summary>
        private FormationData m_ChooseData;
        /// <summary>
        /// A non-null value copies the formation's role list and rebuilds the hero list. Assigning
        /// null only clears the field and leaves m_ChooseHeroList and the hero list as they were,
        /// so callers must clear the hero list themselves.
        /// </summary>
        public FormationData ChooseData
        {
            get { return m_ChooseData; }
            set
            {
                m_ChooseData = value;
                if (m_ChooseData != null)
                {
                    m_ChooseHeroList = m_ChooseData.GetRoleList();
                    RefreshInfoPanel();
                }
            }
        }
        /// <summary>
        /// 当前伙伴信息
        /// </summary>
        private List<RoleData> m_ChooseHeroList;
        /// <summary>
        /// 当前选中索引
        /// </summary>
        private int m_ChooseIndex;

        /// <summary>
        /// Holds the armySid recorded when the speed-up or recall buttons act on a marching,
        /// transporting or patrolling army. CloseArmyTipWindow compares it with the deleted queue
        /// entry's id and resets it to -1 after closing the tip.
        /// </summary>
        private long m_OpenArmyTipId;

        /// <summary>
        /// Set to the instance in OnAwake and set back to null in OnDestroy, so View is null
        /// whenever no window is alive.
        /// </summary>
        private static WarInfoWindow m_View;
        public static WarInfoWindow View
        {
            get { return m_View; }
        }
        /// <summary>
        /// All child lookups use fixed hierarchy paths, so renaming nodes in the prefab requires
        /// matching changes here. The same refresh handler is subscribed to three event names, and
        /// the removals in OnDestroy must keep listing the same pairs.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_View = this;
            m_WarInfoList = transform.Find("Root/leftContent/ScrollList").GetComponent<MyScrollList>();
            m_PowerValue = transform.Find("Root/rightContent/infoPanel/powerPanel/value").GetComponent<AorText>();
            m_LoadValue = transform.Find("Root/rightContent/infoPanel/LoadPanle/value").GetComponent<AorText>();
            m_ForceValue = transform.Find("Root/rightContent/infoPanel/ForcePanel/value").GetComponent<AorText>();
            m_TransportValue = transform.Find("Root/rightContent/infoPanel/TransportPanel/value").GetComponent<AorText>();
            m_WarHeroList = transform.Find("Root/rightContent/HeroPanel/ScrollList").GetComponent<MyScrollList>();
            // Every WarBtn under the button panel is collected here, and RefreshBtn initialises
            // each one on every refresh.
            m_WarBtns = transform.Find("Root/rightContent/BtnGroupPanel").GetComponentsInChildren<WarBtn>();
            m_BtnGroup = transform.Find("Root/rightContent/BtnGroupPanel").gameObject;
            transform.Find("Root/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueDel, CloseArmyTipWindow);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnFormationDataUpdate, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, RefreshDataEvent);
        }
        /// <summary>
        /// Loads the formation list once before the first draw. Later reloads happen through
        /// RefreshDataEvent.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            m_DataList = FormationManager.Instance.GetAllQuickQueueShowFormations();
            RefreshUI();
        }
        /// <summary>
        /// Undoes the static reference and each global subscription made in OnAwake, so the events
        /// stop reaching a destroyed window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_View = null;
            WarInfoItem.OnDestory();
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueDel, CloseArmyTipWindow);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnFormationDataUpdate, RefreshDataEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, RefreshDataEvent);
        }
        /// <summary>
        /// 界面刷新
        /// </summary>
        private void RefreshUI()
        {
            // Clearing the selection first means that an empty list leaves ChooseData null. The
            // null setter does not touch the hero list, so the else branch rebuilds it with zero
            // rows.
            ChooseData = null;
            if (m_DataList != null && m_DataList.Count > 0)
            {
                // Keeps a stale index inside the current list. For example, with index 4 and a
                // list that now has 3 formations, the result is 2, and a one-entry list gives 0.
                m_ChooseIndex = Mathf.Clamp(m_ChooseIndex, 0, m_DataList.Count - 1);
                ChooseData = m_DataList[m_ChooseIndex];
                // The selected formation id goes into a static on WarInfoItem before the rows are
                // rebuilt, so every row sees the same selection.
                WarInfoItem.ChooseId = ChooseData.id;
                // The chosen index is passed as the list's last argument, together with one row
                // per formation.
                m_WarInfoList.StartUpdataDragInfo(m_DataList.Count, RefreshInfoItem, "TSUprefabs/WarInfoWindow/warInfoItem", m_ChooseIndex);
            }
            else
            {
                // With no formations, both lists are rebuilt with zero rows and the button group
                // is hidden later in RefreshBtn.
                m_WarInfoList.StartUpdataDragInfo(0, RefreshInfoItem, "TSUprefabs/WarInfoWindow/warInfoItem", 0);
                m_WarHeroList.StartUpdataDragInfo(0, RefreshHeroItem, "TSUprefabs/WarInfoWindow/warInfoHeroItem", 0);
            }
            if (ChooseData != null)
            {
                m_PowerValue.transform.parent.gameObject.SetActive(true);
                m_LoadValue.transform.parent.gameObject.SetActive(true);
                m_ForceValue.transform.parent.gameObject.SetActive(true);
                m_PowerValue.text = ChooseData.GetFighting().ToString();
                m_LoadValue.text = ChooseData.GetBearLoad().ToString();
                m_ForceValue.text = ChooseData.GetCurrentSoilderCount().ToString();
                // The transport row is shown only when the formation has army data and its server
                // state is one of the two transport states. In every other case, including missing
                // army data, it is hidden.
                if (ChooseData.ArmyData != null && ((ChooseData.ArmyData.ServerState == FormationServerState.TransPortDepart || ChooseData.ArmyData.ServerState == FormationServerState.TransPortBack)))
                {
                    m_TransportValue.transform.parent.gameObject.SetActive(true);
                    m_TransportValue.text = ChooseData.TransportSolderNum.ToString();
                }
                else
                {
                    m_TransportValue.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                m_PowerValue.transform.parent.gameObject.SetActive(false);
                m_LoadValue.transform.parent.gameObject.SetActive(false);
                m_ForceValue.transform.parent.gameObject.SetActive(false);
                m_TransportValue.transform.parent.gameObject.SetActive(false);
            }
            // Runs in both branches. RefreshBtn reads m_ChooseData, which has already been set
            // above.
            RefreshBtn();
        }
        /// <summary>
        /// These scratch fields are overwritten by each row callback and hold only the most
        /// recently bound row.
        /// </summary>
        WarInfoItem m_TempWarInfoItem;
        WarInfoHeroItem m_TempHeroItem;
        /// <summary>
        /// Called by the left list for each visible row. It binds the formation at the same index
        /// in m_DataList along with the row's index.
        /// </summary>
        private void RefreshInfoItem(Transform tran, int index)
        {
            m_TempWarInfoItem = tran.GetComponent<WarInfoItem>();
            m_TempWarInfoItem.Data = m_DataList[index];
            m_TempWarInfoItem.Index = index;
        }
        /// <summary>
        /// 刷新伙伴滚动列表
        /// </summary>
        private void RefreshInfoPanel()
        {
            // Uses the hero list copied in the ChooseData setter and always starts at the first
            // hero.
            m_WarHeroList.StartUpdataDragInfo(m_ChooseHeroList.Count, RefreshHeroItem, "TSUprefabs/WarInfoWindow/warInfoHeroItem", 0);
        }
        private void RefreshHeroItem(Transform tran, int index)
        {
            m_TempHeroItem = tran.GetComponent<WarInfoHeroItem>();
            m_TempHeroItem.Data = m_ChooseHeroList[index];
        }
        /// <summary>
        /// 刷新右下角的按钮组
        /// </summary>
        private void RefreshBtn()
        {
            if (m_ChooseData == null)
            {
                m_BtnGroup.SetActive(false);
                return;
            }
            m_BtnGroup.SetActive(true);
            // Looks up two things by formation id: the formation-type message queue entry, and the
            // team, which is keyed by the id's string form.
            var item = MSGQuequeManager.Inst.GetMSGQueue(m_ChooseData.id, MSGQueueType.Formation);
            var team = TeamMangement.Instance.GetTeamByGID(ChooseData.id.ToString());
            for (int i = 0; i < m_WarBtns.Length; i++)
            {
                // For the two JiJie states, a button's availability flag comes from whether a team
                // exists. For every other state it comes from whether a message queue entry
                // exists. Each WarBtn receives the same state and flag and decides for itself what
                // to show.
                if (m_ChooseData.CurrentState == FormationState.JiJieDengDai || m_ChooseData.CurrentState == FormationState.JiJieDaGuai)
                    m_WarBtns[i].Init(m_ChooseData.CurrentState, team != null);
                else
                    m_WarBtns[i].Init(m_ChooseData.CurrentState, item != null);
            }
        }
        /// <summary>
        /// 关闭界面
        /// </summary>
        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.WarInfoWindow);
        }
        /// <summary>
        /// 响应按钮点击事件
        /// </summary>
        public void WarBtnClickEvent(WarBtnTypeEnum type)
        {
            if (ChooseData == null)
                return;
            switch (type)
            {
                case WarBtnTypeEnum.Change:
                    {
                        OnChangeFormationBtn();
                        break;
                    }
                case WarBtnTypeEnum.OneKeyForce:
                    {
                        FormationManager.Instance.OneKeyAllocate((int)(m_ChooseData.id), RefreshUI, false);
                        break;
                    }
                case WarBtnTypeEnum.Goto:
                    {
                        GotoEvent();
                        break;
                    }
                case WarBtnTypeEnum.Back:
                    {
                        BackEvent();
                        break;
                    }
                case WarBtnTypeEnum.Speed:
                    {
                        SpeedEvent();
                        break;
                    }
                case WarBtnTypeEnum.ZhuFang:
                    {
                        ZhuFangEvent();
                        break;
                    }
                case WarBtnTypeEnum.CheFang:
                    {
                        CheFangEvent();
                        break;
                    }

            }
        }

        /// <summary>
        /// The army data comes from the formation's queue entry when its argument is a MapArmyData.
        /// In the marching, returning and transport states, the armySid is also recorded so that a
        /// later queue-delete event for that army closes its tip. The two JiJie states only speed
        /// up. Any other state does nothing.
        /// </summary>
        private void SpeedEvent()
        {
            MapArmyData armyData = null;
            var item = MSGQuequeManager.Inst.GetMSGQueue(m_ChooseData.id, MSGQueueType.Formation);
            if (item != null && item.Arg is MapArmyData)
                armyData = item.Arg as MapArmyData;
            switch(ChooseData.CurrentState)
            {
                case FormationState.March:
                case FormationState.March_GoBack:
                case FormationState.TransPort:
                    m_OpenArmyTipId = armyData.armySid;
                    armyData.UseArmyFunction(PlayerMapFunc.JiaSu);
                    break;
                case FormationState.JiJieXingJunZhong:
                case FormationState.JiJieDaGuai: 
                    armyData.UseArmyFunction(PlayerMapFunc.JiaSu);
                    break;
            }
        }

        /// <summary>
        /// Checks the defensive wall lock first. A NotEdited formation gets a floating message, and
        /// any state other than Garrison gets FormationManager's state tip. Only the Garrison
        /// state, after passing CanGoOutToGarrison, sends the set-team request, which redraws the
        /// window on reply.
        /// </summary>
        private void ZhuFangEvent()
        {
            if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonNotOpen"), 0.5f);
                return;
            }
            var data = m_ChooseData;
            if (data.CurrentState == FormationState.NotEdited)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"), 0.5f);
            }
            else if (data.CurrentState != FormationState.Garrison)
            {
                FormationManager.Instance.ShowFormationStateTip(data);
            }
            else
            {
                if (!data.CanGoOutToGarrison()) return;
                FormationManager.Instance.SendGarrisonSetTeam(data.id, () =>
                {
                    this.RefreshUI();
                });
            }
        }

        /// <summary>
        /// Acts only on a formation in the Garrison state and with the defensive wall unlocked. It
        /// then sends the cancel request and redraws the window on reply.
        /// </summary>
        private void CheFangEvent()
        {
            var state = ChooseData.CurrentState;
            if (state != FormationState.Garrison)
                return;
            if (BuildingManager.Inst.IsLock(BuildingSID.DefensiveWall))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GarrisonNotOpen"), 0.5f);
                return;
            }
            FormationManager.Instance.SendGarrisonCancelTeam(() =>
            {
                this.RefreshUI();
            });
        }

        /// <summary>
        /// 跳转按钮消息响应
        /// </summary>
        private void GotoEvent()
        {
            MapArmyData armyData = null;
            var item = MSGQuequeManager.Inst.GetMSGQueue(m_ChooseData.id, MSGQueueType.Formation);
            if (item != null && item.Arg is MapArmyData)
                armyData = item.Arg as MapArmyData;
            switch (ChooseData.CurrentState)
            {
                case FormationState.HelpDefense:
                case FormationState.March:
                case FormationState.March_GoBack:
                case FormationState.Collect:
                case FormationState.TransPort:
                case FormationState.Mapcity_Defense:
                case FormationState.MapBuidingDefense:
                case FormationState.Patrol:
                case FormationState.JiJieXingJunZhong:
                case FormationState.JiJieDaGuai:
                    {
                        armyData.UseArmyFunction(PlayerMapFunc.DingWeiQianWang);
                        break;
                    }
                case FormationState.JiJieDengDai:
                    {
                        var info = TeamMangement.Instance.GetTeamByGID(ChooseData.id.ToString());
                        if (info == null) return;
                        if (info is DragonHoleTeamInfo)
                        {
                            GameNetBase.getNet<TeamNet>().GetMagicDragonHoleAllTeamInfo((erlarr) =>
                            {
                                List<DragonHoleTeamInfo> list = DragonHoleTeamInfo.GetTeamInfoListByErlArray(erlarr, TeamTypeEnum.dragonHole);
                                FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.MagicDragonNest, ELoadType.Default, list);
                            }
                            );
                            return;
                        }
                        FunctionGuide.Instance.GuideMapView(() =>
                        {
                            MapViewController.JumpMapPoint((int)(info.GetCaptainUV.x), (int)(info.GetCaptainUV.y), MapJumpType.OpenMenu);
                        });
                    }
                    break;
                case FormationState.Garrison:
                    {
                        FunctionGuide.Instance.GuideDefenciveWallWithPreShowId(CityDefenceTag.Garrison, 0);
                        break;
                    }
                case FormationState.NotEdited:
                case FormationState.LookBrid:
                case FormationState.LookBrid_GoBack:
                default:
                    {
                        return;
                    }
            }
        }
        /// <summary>
        /// 操作按钮消息响应
        /// </summary>
        private void BackEvent()
        {
            MapArmyData armyData = null;
            var item = MSGQuequeManager.Inst.GetMSGQueue(m_ChooseData.id, MSGQueueType.Formation);
            if (item != null && item.Arg is MapArmyData)
                armyData = item.Arg as MapArmyData;
            switch (ChooseData.CurrentState)
            {
                case FormationState.March:
                case FormationState.TransPort:
                    {
                        if (item != null)
                        {
                            armyData.UseArmyFunction(PlayerMapFunc.XingJunZhaoHui);
                            m_OpenArmyTipId = armyData.armySid;
                        }
                        break;
                    }
                case FormationState.HelpDefense:
                    {
                        if (item != null)
                            MapBuildingModel.Instance.MapBuildingArmyRecall(armyData.armySid);
                        break;
                    }
                case FormationState.Mapcity_Defense:
                    {
                        if (item != null)
                            MapModel.Instance.RecallFormation_CityDefence(armyData.armySid);
                        break;
                    }
                case FormationState.Collect:
                    {
                        if (item != null)
                            MapModel.Instance.RecallFormation_ResourceCollect(armyData.armySid);
                        break;
                    }
                case FormationState.Patrol:
                    {
                        if (item != null)
                        {
                            MapCityDefenceInfoModel.Inst.SendRecallVisitTeam(armyData.armySid);
                            m_OpenArmyTipId = armyData.armySid;
                        }
                        break;
                    }
                case FormationState.MapBuidingDefense:
                    {
                        if (item != null)
                            MapBuildingModel.Instance.MapBuildingArmyRecall(armyData.armySid);
                        break;
                    }
                case FormationState.JiJieXingJunZhong:
                case FormationState.JiJieDengDai:
                    {
                        var info = TeamMangement.Instance.GetTeamByGID(ChooseData.id.ToString());
                        if (info == null) return;
                        if (info.State != TeamState.JiJieZhong)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get(info.IsCaptain ? "Team_56" : "Team_73"), 0.5f);
                            return;
                        }
                        PopViewManager.Instance.ShowConfirmView2(Lang.get(info.IsCaptain ? "Team_59" : "Team_60"), "", "", false, arg =>
                        {
                            if (info is DragonHoleTeamInfo)
                                GameNetBase.getNet<TeamNet>().MagicDragonTeamExit(info.TeamUID, null);
                            else
                                GameNetBase.getNet<TeamNet>().TeamExit(info.TeamUID, null);
                        }, null);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// 整编按钮消息响应
        /// </summary>
        private void OnChangeFormationBtn()
        {
            // Opens the formation window for this formation id and hands it the no-argument
            // RefreshDataEvent as a callback, so the list can be reloaded from that window.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.FormationView, (int)m_ChooseData.id, new CallBack(RefreshDataEvent));
        }
        /// <summary>
        /// 设置当前选中索引
        /// </summary>
        public void SetChoose(int index)
        {
            // The index is stored as given, and RefreshUI clamps it into the current list's range
            // before using it.
            m_ChooseIndex = index;
            RefreshUI();
        }
        /// <summary>
        /// 刷新数据事件响应
        /// </summary>
        private void RefreshDataEvent()
        {
            // The no-argument form used as the formation window's CallBack. It reloads the list
            // and redraws the same way as the event overload.
            m_DataList = FormationManager.Instance.GetAllQuickQueueShowFormations();
            RefreshUI();
        }

        /// <summary>
        /// 关闭军队提示窗口
        /// </summary>
        private void CloseArmyTipWindow(params object[] _Args)
        {
            // Argument 0 is the queue type and argument 1 is the entry id as a long. The tip is
            // closed only for a formation queue entry whose id equals the recorded armySid, and -1
            // then marks that no tip is being tracked.
            var type = (MSGQueueType)_Args[0];
            if (type != MSGQueueType.Formation) return;
            if (m_OpenArmyTipId != (long)_Args[1]) return;
            MapFuncMenuManage.Inst.CloseMapCommTipWindow();
            m_OpenArmyTipId = -1;
        }

        /// <summary>
        /// The event-handler form subscribed to the three refresh events. It ignores its arguments
        /// and reloads the whole list.
        /// </summary>
        private void RefreshDataEvent(params object[] _Args)
        {
            m_DataList = FormationManager.Instance.GetAllQuickQueueShowFormations();
            RefreshUI();
        }
    }
}
