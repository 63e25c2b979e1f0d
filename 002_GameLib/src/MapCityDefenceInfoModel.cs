/*
 * Tracks which map town and army the player is viewing, and runs the recall and reward actions for
 * patrol and defence teams sent there. A single lazily created instance holds showData and
 * nowShowMapArmyData, which callers set before using the recall view or reward lookup. Those
 * methods read the town position and sids from them. The recall view gets SendRecallDefenceTeam as
 * its recall action and GetVisitAward as its reward text source. On a day change the instance asks
 * the server for the look time, and only after that reply does it tell the town task window to
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine;

namespace GameLib
{
    public class MapCityDefenceInfoModel : ModelBase
    {
        /// <summary>
        /// Patrol counters, set only by InitPatrolInfo from the first and second elements of the
        /// server array, parsed with StringUtils.Str2Int.
        /// </summary>
        public int usePatrolCount;
        public int patrolMaxNum;
        private static MapCityDefenceInfoModel instence;
        /// <summary>
        /// The town and army being viewed; NeedDetailedInfo, ShowVisitRecallView and GetVisitAward
        /// all read them, so they must be assigned first.
        /// </summary>
        public MapTileTownData showData;
        public MapArmyData nowShowMapArmyData;
        public void InitPatrolInfo(ErlArray erl)
        {
            usePatrolCount = StringUtils.Str2Int(erl.Value[0].GetValueString());
            patrolMaxNum = StringUtils.Str2Int(erl.Value[1].GetValueString());
        }

        /// <summary>
        /// The first read builds the instance and calls Init, so OnAcrossDay is subscribed when the
        /// instance is created; Dispose removes that subscription.
        /// </summary>
        public static MapCityDefenceInfoModel Inst
        {
            get
            {
                if (instence == null)
                {
                    instence = new MapCityDefenceInfoModel();
                    instence.Init();
                }
                return instence;
            }
        }


        public override void Dispose()
        {
            base.Dispose();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnAcrossDay);
        }
        public void Init()
        {
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnAcrossDay);
        }

        void OnAcrossDay(params object[] args)
        {
            GameNetBase.getNet<MapNet>().GetLookTime(()=> {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapTownTaskWindow);
            });
        }

        /// <summary>
        /// True only when both viewed objects are set, the role is the local player, and the town
        /// config id and army sid both match; for example town 5 and army 3 match only if
        /// showData.Config.id is 5 and the viewed army's armySid is 3.
        /// </summary>
        public bool NeedDetailedInfo(long townsid, int armySid, string Roleuid)
        {
            if (showData == null || nowShowMapArmyData == null || Roleuid != PlayerModel.Inst.Uid) return false;

            if (showData.Config.id == townsid && nowShowMapArmyData.armySid == armySid)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 显示出征界面
        /// </summary>
        /// <param name="teams">队伍</param>
        public void ShowVisitRecallView(List<int> teams, int showIndex)
        {
            // The recall view gets the path from the player's city to the viewed town, plus the
            // recall and reward callbacks of this model.
            FormationRecallModel.Instance.ShowPosRecallView(teams, SendRecallDefenceTeam, MapModel.Instance.myCityMapPos, showData.GetCityPos(), GetVisitAward);
        }

        public void ShowVisitRecallView(int team, int showIndex)
        {
            FormationRecallModel.Instance.ShowPosRecallView(new List<int>() { team }, SendRecallDefenceTeam, MapModel.Instance.myCityMapPos, showData.GetCityPos(), GetVisitAward);
        }


        /// <summary>
        /// Builds reward text by the formation's state: a patrol asks the server, a city defence
        /// answers with an empty string, and any other state never calls _call.
        /// </summary>
        public void GetVisitAward(int formationId, CallBack<string> _call)
        {
            MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(formationId, MSGQueueType.Formation);
            // The patrol data is taken before the request, so the reply writes into the town that
            // was shown when the request was sent.
            MapPatrolData patrolData = showData.mPatrolData;
            if (FormationData.CheckFormationState(formationId, FormationState.Patrol))
            {
                GameNetBase.getNet<MapNet>().MapExploreCheck(showData.InfoSid, formationId, nowShowMapArmyData.userUid, 1, (List<MapPatrolEventData> eventList, List<MapArmyData> playerList, List<AwardData> costList, List<AwardData> awardList) =>
                {
                    // The server reply replaces the patrol's event, player army and award lists
                    // before the description is built from the hero card exp pool.
                    patrolData.eventList = eventList;
                    patrolData.playerArmyList = playerList;
                    patrolData.nowGetAwardList = awardList;
                    if (_call != null)
                    {
                        String Desc = Lang.get("MapTownTeamPatrol_Desc_3", patrolData.GetAwardInHeroCardExpPool());
                        _call(Desc);
                    }
                });
            }
            else if (FormationData.CheckFormationState(formationId, FormationState.Mapcity_Defense))
            {
                if (_call != null)
                {
                    //驻守领取奖励
                    _call("");
                }
            }
        }

        void SendRecallDefenceTeam(int formationSid)
        {
            MapModel.Instance.RecallFormation_CityDefence(formationSid);
        }

        /// <summary>
        /// Asks for confirmation before the server recall; nothing happens if the formation has no
        /// queue entry.
        /// </summary>
        public void SendRecallVisitTeam(int formationSid)
        {
            MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(formationSid, MSGQueueType.Formation);
            if (itemData != null)
            {
                var _ArmyData = (MapArmyData)itemData.Arg;
                var config = TileMapData.GetResConfig((int)_ArmyData.endPosInfo);
                // The end point is turned into a string here so that, after the recall, the patrol
                // armies still at the same tile can be listed again.
                string point = _ArmyData.endPosInt.ToString();

                PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Recall_Tip_3"), "", "", (objs) =>
                {
                    GameNetBase.getNet<MapNet>().CollectRecall(_ArmyData.armySid, _ArmyData.endPosInt.ToString(), (msg) =>
                      {
                          GameAudioManager.Inst.PlayAudioByID(94);
                          PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"), 0.5f, 0f);

                          // Both queue entries for this army are removed, keyed by its armySid,
                          // before the recall view is closed or refreshed.
                          MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.CityPatrolEventRefresh);
                          MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
                          List<int> mineIndexs = MapFuncMenuManage.Inst.GetMineArmyIds(point, FormationState.Patrol);
                          // If no own patrol army is left at that point, the view closes;
                          // otherwise it is redrawn with the remaining army ids.
                          if (mineIndexs.Count <= 0)
                          {
                              FormationRecallModel.Instance.CloseView();
                          }
                          else
                          {
                              FormationRecallModel.Instance.RefreshView(mineIndexs);
                          }
                      });
                });
            }
        }
    }
}
