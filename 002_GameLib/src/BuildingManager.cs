/*
 * Keeps the client model of every building plot in the city in one map from area id to
 * BuildingAreaItemData, built once from BuildingAreaConfig when the singleton is first read
 * through Inst. Server arrays then write building SIDs, levels and output start times into those
 * plots, and most lookups find a building by scanning the map for a matching SID. Upgrade,
 * dismantle, harvest, development and defence requests go through BuildingNet; their reply
 * callbacks update the plot model, the message queue, local push notifications and global UI
 * events. A QueueTimerOver handler registered in the constructor finishes timed upgrades and
 * dismantles, and Dispose clears the model, calls RemoveEvent for that handler and drops the
 * singleton. Five fixed SID lists group the resource buildings by kind and back the type, push id
 * and harvest helpers.
 */
namespace GameLib
{
    using HonorCore;
    using HonorCore.Config;
    using HonorCore.Enent;
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorCore.Net.Erl;
    using HonorCore.Set;
    using HonorCore.Time;
    using HonorFore.App;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Built only through the Inst getter. The constructor reads ConfigManager and subscribes on
    /// AppMain's GlobalEvent, so the first Inst access has to come after both of those are ready.
    /// </summary>
    public class BuildingManager
    {
        /// <summary>
        /// Cleared by Dispose, so the next Inst access builds a new manager that re-reads config
        /// and subscribes again.
        /// </summary>
        private static BuildingManager mInst;
        /// <summary>
        /// Backing field for MainHasCheckTempQueue. Dispose sets it back to false through the
        /// property, which dispatches the red point event if it was true.
        /// </summary>
        private bool mMainHasCheckTempQueue = false;
        private bool mNeedShowCityQueueTempQueueRedPoint;
        /// <summary>
        /// Keyed by BuildingAreaSID. Each area holds exactly one BuildingItemData, and its SID and
        /// LV are overwritten in place by server data. Code throughout this class treats SID -1 as
        /// an area with no building.
        /// </summary>
        private DictionaryExpand<long, BuildingAreaItemData> mBuildingAreaModel;
        /// <summary>
        /// Index-aligned with mHouseAreaId: the house SID at index i belongs to the area id at
        /// index i. GetAreaNowCanBuildingSIDByBuildingType depends on that pairing, so both lists
        /// must keep the same order and length.
        /// </summary>
        private List<BuildingSID> mHouseS;
        private List<long> mHouseAreaId;
        /// <summary>
        /// The resource lists are returned by reference from several getters. The first element of
        /// each list is the group key that GetResBuildingPushSID uses for push notification ids, so
        /// reordering a list changes those ids.
        /// </summary>
        private List<BuildingSID> mCropLandS;
        private List<BuildingSID> mStonePitS;
        private List<BuildingSID> mSawmillS;
        private List<BuildingSID> mIronMineS;
        /// <summary>
        /// The only candidate list for BuildingType.WarHall in
        /// GetAreaNowCanBuildingSIDByBuildingType.
        /// </summary>
        private List<BuildingSID> mSpecialBuild;
        /// <summary>
        /// Lazy cache of the SIDs whose BuildingConfig has isMutualBuilding set. Whichever of
        /// UnlockInteractiveBuildingS or IsInteractiveBuilding runs first fills it, and nothing
        /// refreshes it afterwards.
        /// </summary>
        private List<BuildingSID> sidList;

        private BuildingManager()
        {
            this.mBuildingAreaModel = new DictionaryExpand<long, BuildingAreaItemData>();
            this.mHouseS = new List<BuildingSID> {
                BuildingSID.House1_1,
                BuildingSID.House1_2,
                BuildingSID.House1_3,
                BuildingSID.House1_4
            };
            this.mHouseAreaId = new List<long> {
                0x4e38L,
                0x4e39L,
                0x4e3aL,
                0x4e3bL
            };
            this.mCropLandS = new List<BuildingSID> {
                BuildingSID.Cropland_1,
                BuildingSID.Cropland_2,
                BuildingSID.Cropland_3,
                BuildingSID.Cropland_4,
                BuildingSID.Cropland_5,
                BuildingSID.Cropland_6,
                BuildingSID.Cropland_7,
                BuildingSID.Cropland_8,
                BuildingSID.Cropland_9,
                BuildingSID.Cropland_10,
                BuildingSID.Cropland_11,
                BuildingSID.Cropland_12,
                BuildingSID.Cropland_13,
                BuildingSID.Cropland_14,
                BuildingSID.Cropland_15,
                BuildingSID.Cropland_16,
                BuildingSID.Cropland_17,
                BuildingSID.Cropland_18,
                BuildingSID.Cropland_19,
                BuildingSID.Cropland_20,
                BuildingSID.Cropland_21
            };
            this.mStonePitS = new List<BuildingSID> {
                BuildingSID.StonePit_1,
                BuildingSID.StonePit_2,
                BuildingSID.StonePit_3,
                BuildingSID.StonePit_4,
                BuildingSID.StonePit_5,
                BuildingSID.StonePit_6,
                BuildingSID.StonePit_7,
                BuildingSID.StonePit_8,
                BuildingSID.StonePit_9,
                BuildingSID.StonePit_10,
                BuildingSID.StonePit_11,
                BuildingSID.StonePit_12,
                BuildingSID.StonePit_13,
                BuildingSID.StonePit_14,
                BuildingSID.StonePit_15,
                BuildingSID.StonePit_16,
                BuildingSID.StonePit_17,
                BuildingSID.StonePit_18,
                BuildingSID.StonePit_19,
                BuildingSID.StonePit_20,
                BuildingSID.StonePit_21
            };
            this.mSawmillS = new List<BuildingSID> {
                BuildingSID.Sawmill_1,
                BuildingSID.Sawmill_2,
                BuildingSID.Sawmill_3,
                BuildingSID.Sawmill_4,
                BuildingSID.Sawmill_5,
                BuildingSID.Sawmill_6,
                BuildingSID.Sawmill_7,
                BuildingSID.Sawmill_8,
                BuildingSID.Sawmill_9,
                BuildingSID.Sawmill_10,
                BuildingSID.Sawmill_11,
                BuildingSID.Sawmill_12,
                BuildingSID.Sawmill_13,
                BuildingSID.Sawmill_14,
                BuildingSID.Sawmill_15,
                BuildingSID.Sawmill_16,
                BuildingSID.Sawmill_17,
                BuildingSID.Sawmill_18,
                BuildingSID.Sawmill_19,
                BuildingSID.Sawmill_20,
                BuildingSID.Sawmill_21
            };
            this.mIronMineS = new List<BuildingSID> {
                BuildingSID.IronMine_1,
                BuildingSID.IronMine_2,
                BuildingSID.IronMine_3,
                BuildingSID.IronMine_4,
                BuildingSID.IronMine_5,
                BuildingSID.IronMine_6,
                BuildingSID.IronMine_7,
                BuildingSID.IronMine_8,
                BuildingSID.IronMine_9,
                BuildingSID.IronMine_10,
                BuildingSID.IronMine_11,
                BuildingSID.IronMine_12,
                BuildingSID.IronMine_13,
                BuildingSID.IronMine_14,
                BuildingSID.IronMine_15,
                BuildingSID.IronMine_16,
                BuildingSID.IronMine_17,
                BuildingSID.IronMine_18,
                BuildingSID.IronMine_19,
                BuildingSID.IronMine_20,
                BuildingSID.IronMine_21
            };
            this.mSpecialBuild = new List<BuildingSID> {
                BuildingSID.WarHall
            };
            // GetConfigDic fills the passed list with every BuildingAreaConfig row, and each row
            // becomes one plot in the map.
            List<BuildingAreaConfig> areaConfigs = new List<BuildingAreaConfig>();
            ConfigManager.Instance.GetConfigDic<BuildingAreaConfig>(areaConfigs);
            for (int i = 0; i < areaConfigs.Count; i++)
            {
                BuildingAreaConfig config = areaConfigs[i];
                long buildingSID = config.BuildingSID;
                int[] buildType = config.BuildType;
                BuildingItemData buildingItemData = null;
                // Reads BuildType[0] without a length check, so every area row needs at least one
                // build type. A first value of -1 marks a plot with a fixed building, and the
                // config's own BuildingSID then picks a specialised data class. Unlisted fixed
                // SIDs get the plain BuildingItemData.
                if (buildType[0] == -1)
                {
                    switch (((BuildingSID) ((int) buildingSID)))
                    {
                        case BuildingSID.WareHouse:
                            buildingItemData = new WarehouseData(buildingSID);
                            break;

                        case BuildingSID.Barrack:
                            buildingItemData = new BarracksData(buildingSID);
                            break;

                        case BuildingSID.DrillGround:
                            buildingItemData = new DrillGroundData(buildingSID);
                            break;

                        case BuildingSID.Invalides:
                            buildingItemData = new InvalidesData(buildingSID);
                            break;

                        case BuildingSID.TradeDock:
                            buildingItemData = new TradeDockData(buildingSID);
                            break;

                        default:
                            buildingItemData = new BuildingItemData(buildingSID);
                            break;
                    }
                }
                else if (buildType[0] == 0x21)
                {
                    // The build type value 0x21 always gets WarHallData, whatever BuildingSID the
                    // config row holds.
                    buildingItemData = new WarHallData(buildingSID);
                }
                else
                {
                    buildingItemData = new BuildingItemData(buildingSID);
                }
                // The area key is taken from item.BuildingAreaSID, which comes from config.id
                // passed here, and it is not the building SID.
                BuildingAreaItemData item = new BuildingAreaItemData(config.id, buildingItemData, config);
                this.mBuildingAreaModel.Add(item.BuildingAreaSID, item);
            }
            // Registers the handler that finishes timed upgrade and dismantle queues. Dispose
            // calls RemoveEvent for it.
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, new EventCallBack(this.HandleBuildingUpgrade));
        }

        /// <summary>
        /// GetTotalCanBuildBuildingArea and GetAreaNowCanBuildingSIDByBuildingType also read this
        /// Values collection by index, and the first one reads index 0 unconditionally.
        /// </summary>
        public ArrayList<BuildingAreaItemData> GetAllBuldingAreaItemData()
        {
            return this.mBuildingAreaModel.Values;
        }

        /// <summary>
        /// args[0] must be an MSGQueueType and args[1] a boxed long; unboxing any other type throws
        /// InvalidCastException. Only BuildingUpgrade and BuildingDismantle queues are handled, and
        /// other queue types return without doing anything. The building SID must be placed in some
        /// area, because the looked-up area is used without a null check.
        /// </summary>
        private void HandleBuildingUpgrade(params object[] args)
        {
            MSGQueueType queueType = (MSGQueueType) args[0];
            long buildingSID = (long) args[1];
            if (queueType == MSGQueueType.BuildingUpgrade)
            {
                BuildingAreaItemData upgradeAreaData = this.GetMatchBuildingAreaModelByBuildingSID(buildingSID);
                // Passing NormalUpgrade makes FinishUpgrade dispatch QueueChange instead of
                // removing the queue entry and charging RMB. The extra NormalUpgradeTimeOver event
                // is sent only after the server reply has been applied.
                Inst.FinishUpgrade(upgradeAreaData.BuildingAreaSID, buildingSID, BuildingOperatorType.NormalUpgrade, delegate {
                    AppMain.Instance.GlobalEvent.DispatchEvent(BuildingStateChange.NormalUpgradeTimeOver, new object[] { MSGQueueType.BuildingUpgrade, buildingSID });
                });
                return;
            }
            if (queueType == MSGQueueType.BuildingDismantle)
            {
                BuildingAreaItemData buildingAreaItemData = this.GetMatchBuildingAreaModelByBuildingSID(buildingSID);
                // Dismantle also passes NormalUpgrade, so FinishDismantle takes its QueueChange
                // branch. The callback then asks the UI to hide the plot's name label.
                Inst.FinishDismantle(buildingAreaItemData.BuildingAreaSID, buildingSID, BuildingOperatorType.NormalUpgrade, delegate {
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.ShowBuildingName, new object[] { buildingAreaItemData.BuildingAreaSID, false });
                });
            }
        }

        /// <summary>
        /// Each element of the array is itself an ErlArray describing one placed building.
        /// Interactive buildings are unlocked with bInit true afterwards, so they reach level 1
        /// without UpdateFlourish being called during login.
        /// </summary>
        public void ReadBuldingInfo(ErlArray _BuildingData)
        {
            foreach (ErlType buildingItem in _BuildingData.Value)
            {
                ErlArray buildingArray = (ErlArray) buildingItem;
                this.InitBuildingItemData(buildingArray);
            }
            this.UnlockInteractiveBuildingS(true);
        }

        /// <summary>
        /// Element layout is [areaSID, buildingSID, level], and every value is parsed from its
        /// string form with long.Parse or int.Parse, which throw on non-numeric text. An entry
        /// whose area id is not in the config map is skipped silently and is never created.
        /// </summary>
        private void InitBuildingItemData(ErlArray _Data)
        {
            long areaSID = long.Parse(_Data.Value[0].GetValueString());
            long buildingSID = long.Parse(_Data.Value[1].GetValueString());
            if (!this.mBuildingAreaModel.ContainsKey(areaSID))
            {
                return;
            }
            BuildingAreaItemData areaItemData = this.mBuildingAreaModel[areaSID];
            areaItemData.BuildingItemData.SID = buildingSID;
            areaItemData.BuildingItemData.LV = int.Parse(_Data.Value[2].GetValueString());
        }

        public void ReadBuilingUnlock(ErlArray _buildingErl)
        {
        }

        /// <summary>
        /// Each entry is [buildingSID, outputStartTime in seconds]. The output start time is stored
        /// and a "storage full" local push is scheduled for every entry.
        /// </summary>
        public void ReadResouceBuildingInfo(ErlArray _ResourceData)
        {
            foreach (ErlType resourceItem in _ResourceData.Value)
            {
                ErlArray resourceArray = (ErlArray) resourceItem;
                long buildingSID = long.Parse(resourceArray.Value[0].GetValueString());
                BuildingItemData mBuildingItemData = this.GetMatchBuildingModel(buildingSID);
                // A SID placed in no area gets a new BuildingItemData that is never added to the
                // map. It only serves to schedule the push below, and its start time is then
                // thrown away.
                if (mBuildingItemData == null)
                {
                    mBuildingItemData = new BuildingItemData(buildingSID);
                }
                mBuildingItemData.OutputStartTime = int.Parse(resourceArray.Value[1].GetValueString());
                // The full time is the start time plus the time to fill from empty. For example, a
                // start of 1000 and a fill time of 3600 give 4600. The check that follows skips
                // scheduling when that sum is zero or negative.
                int temEndTime = mBuildingItemData.OutputStartTime + mBuildingItemData.GetNullToFullOutputTime();
                if (temEndTime > 0)
                {
                    string psb_Local_Push_Content = Lang.get("MSGQueue_SDKPUSHTip2", new object[] { mBuildingItemData.LV, mBuildingItemData.GetName() });
                    // The push id is a fixed offset plus the first SID of the building's group, so
                    // all buildings of one resource kind share a single push id.
                    LocalPushModel.Inst.SendLocalPush(PushType.PUSH_RES_BUILD_FULL, psb_Local_Push_Content, temEndTime, 0x7a120 + this.GetResBuildingPushSID(mBuildingItemData.SID));
                }
            }
        }

        /// <summary>
        /// The building SID is cast straight to MSGQueueType to read that building's function
        /// queue, so queue type values line up with building SIDs here. The upgrade help record
        /// takes priority; a function help record keyed by the first queued item's SID is written
        /// only when no upgrade help applies. Both checks run after the server reply, not before
        /// the request.
        /// </summary>
        public void AskSociatyHelp(BuildingSID _BuildingSID, CallBack onComplete = null)
        {
            GameNetBase.getNet<SociatySystemNet>().AskSociatyHelp((int) _BuildingSID, delegate {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip1", new object[0]), 0.5f, 0f, false);
                List<MSGQueueItemData> msgQueueListByType = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType) _BuildingSID);
                if (this.IsCanAskSociatyHelpBuildingFunction(_BuildingSID, BuildingSpeedOnType.BuildingUpgrade))
                {
                    SociatySupportModel.Inst.AddMySelfHasAskedSupportData(1, 1, (int) _BuildingSID, true);
                }
                else if ((msgQueueListByType.Count > 0) && this.IsCanAskSociatyHelpBuildingFunction(_BuildingSID, BuildingSpeedOnType.BuildingFunction))
                {
                    SociatySupportModel.Inst.AddMySelfHasAskedSupportData(1, (int) _BuildingSID, (int) msgQueueListByType[0].SID, true);
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// The BuildingUpgrade case needs an upgrade queue entry for the building and no earlier
        /// upgrade help request. The BuildingFunction case needs a building that allows guild help,
        /// at least one queued item, and no earlier request for the first item. Both cases also
        /// need guild membership, and any other speedOnType value gives false.
        /// </summary>
        public bool IsCanAskSociatyHelpBuildingFunction(BuildingSID _BuildingSID, BuildingSpeedOnType speedOnType)
        {
            bool canAsk = false;
            switch (speedOnType)
            {
                case BuildingSpeedOnType.BuildingUpgrade:
                    canAsk = (MSGQuequeManager.Inst.GetMSGQueue((long) _BuildingSID, MSGQueueType.BuildingUpgrade) != null) && !SociatySupportModel.Inst.MySelfHasAskedSupport(1, (int) _BuildingSID);
                    break;

                case BuildingSpeedOnType.BuildingFunction:
                    List<MSGQueueItemData> queueList = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType) _BuildingSID);
                    canAsk = this.IsCanSociatyHelp(_BuildingSID) && (queueList != null) && (queueList.Count > 0) && !SociatySupportModel.Inst.MySelfHasAskedSupport((int) _BuildingSID, (int) queueList[0].SID);
                    break;
            }
            return canAsk && SociatySystemModel.Inst.HasSociaty();
        }

        /// <summary>
        /// Only TechnologyAcademy can ask guild help for its function queue.
        /// </summary>
        public bool IsCanSociatyHelp(BuildingSID _BuildingSID)
        {
            if (_BuildingSID == BuildingSID.TechnologyAcademy)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On success, OutputStartTime is reset to the current second, so production counts from
        /// the moment of cancellation rather than from before the dismantle. The area must exist,
        /// because the looked-up area is used without a null check.
        /// </summary>
        public void BuildingDismantleCancle(long _BuildingAreaSID, long _BuildingSID, CallBack _CallBack = null)
        {
            GameNetBase.getNet<BuildingNet>().BuildingDismantleCancle(_BuildingAreaSID, _BuildingSID, delegate (int sid) {
                BuildingAreaItemData mBuildingAreaItemData = this.GetMatchBuildingAreaModel(_BuildingAreaSID);
                mBuildingAreaItemData.BuildingItemData.OutputStartTime = TimeKit.GetSecondTime();
                MSGQuequeManager.Inst.RemoveFromMSGQueue(_BuildingSID, MSGQueueType.BuildingDismantle);
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// The building SID is cast to MSGQueueType in the same way as in AskSociatyHelp, and
        /// cancelling is left entirely to MSGQuequeManager.
        /// </summary>
        public void CancleUpgradeQueue(long _BuildingSID, long _FunctionSID, long _BuildingAreaSID, CallBack _CallBack = null)
        {
            MSGQuequeManager.Inst.CancleQueue((MSGQueueType) _BuildingSID, _FunctionSID, _BuildingAreaSID, _CallBack);
        }

        public void CancleMakeDefence(CallBack<ErlArray> call)
        {
            GameNetBase.getNet<BuildingNet>().CancleMakeDefence(call);
        }

        /// <summary>
        /// Order: every building's data is disposed, the map is cleared, the flag is reset (which
        /// may dispatch a red point event), RemoveEvent is called for the handler, and the
        /// singleton is dropped. Any reference to the old instance held elsewhere keeps an empty
        /// map.
        /// </summary>
        public void Dispose()
        {
            // Returning true from the Foreach callback keeps the iteration going over all areas.
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                value.BuildingItemData.Dispose();
                return true;
            });
            this.mBuildingAreaModel.Clear();
            this.MainHasCheckTempQueue = false;
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, new EventCallBack(this.HandleBuildingUpgrade));
            mInst = null;
        }

        /// <summary>
        /// A thin wrapper. The caller receives the server's building SID, technology SID and RMB
        /// cost without any change to the local model.
        /// </summary>
        public void FinishDevelopment(long _BuildingSID, long _TechnologySID, BuildingDevelopmentType _DevelopmentType, CallBack<int, int, int> _CallBack = null)
        {
            GameNetBase.getNet<BuildingNet>().FinishDevelopment(_BuildingSID, _TechnologySID, (int) _DevelopmentType, delegate (int _ReturnBuildingSID, int _SID, int _CostRmb) {
                if (_CallBack != null)
                {
                    _CallBack(_ReturnBuildingSID, _SID, _CostRmb);
                }
            });
        }

        /// <summary>
        /// Unlike FinishUpgrade, this removes the dismantle queue entry on both paths.
        /// DirectlyFinish passes the parsed award list to UseCoinResource, while the timed path
        /// only dispatches QueueChange. The area must exist in the map.
        /// </summary>
        public void FinishDismantle(long _BuildingAreaSID, long _BuildingSID, BuildingOperatorType _UpgradeType, CallBack _CallBack = null)
        {
            GameNetBase.getNet<BuildingNet>().FinishBuildingDismantle(_BuildingAreaSID, _BuildingSID, (int) _UpgradeType, delegate (int _ReturnBuildingSID, object _ReturnAward) {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(_BuildingSID, MSGQueueType.BuildingDismantle);
                GameAudioManager.Inst.PlayAudioByID(8L, false, null);
                BuildingAreaItemData mBuildingAreaItemData = this.GetMatchBuildingAreaModel(_BuildingAreaSID);
                // The float text is built from the level and name read before DismantleEnd is
                // called further down.
                string str = Lang.get("Common_Level_4", new object[] { mBuildingAreaItemData.BuildingItemData.LV }) + mBuildingAreaItemData.BuildingItemData.GetName() + Lang.get("BuildingDismantle_BuildDismantle", new object[0]);
                PopViewManager.Instance.ShowFloatView(str, 0.5f, 0f, false);
                // Clears the push by the group id from GetResBuildingPushSID; SendLocalPush
                // elsewhere in this class adds a fixed offset to that id.
                LocalPushModel.Inst.CleanLocalPush(this.GetResBuildingPushSID(mBuildingAreaItemData.BuildingItemData.SID));
                if (_UpgradeType == BuildingOperatorType.DirectlyFinish)
                {
                    List<AwardData> list = PlayerModel.Inst.ParseAward(_ReturnAward as ErlArray, 2);
                    PlayerModel.Inst.UseCoinResource(list);
                }
                else
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, new object[] { MSGQueueType.BuildingDismantle, _BuildingSID });
                }
                mBuildingAreaItemData.DismantleEnd();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.DismantleBuilded, new object[] { _BuildingAreaSID });
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMainViewUpgrade, new object[0]);
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// A fake plot is made real first, with IsFake cleared and HasBuilded dispatched, and then
        /// the level is raised. Interactive buildings are re-checked with bInit false, so newly
        /// unlocked ones get UpdateFlourish. The area must exist in the map.
        /// </summary>
        public void FinishUpgrade(long _BuildingAreaSID, long _BuildingSID, BuildingOperatorType _UpgradeType, CallBack _CallBack = null)
        {
            GameNetBase.getNet<BuildingNet>().FinishBuildingUpgrade(_BuildingAreaSID, _BuildingSID, (int) _UpgradeType, delegate (int _ReturnBuildingSID, int _CostRMB, object _ReturnAward) {
                GameAudioManager.Inst.PlayAudioByID(8L, false, null);
                BuildingAreaItemData mBuildingAreaItemData = this.GetMatchBuildingAreaModel(_BuildingAreaSID);
                if (mBuildingAreaItemData.BuildingItemData.IsFake)
                {
                    mBuildingAreaItemData.BuildingItemData.IsFake = false;
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.HasBuilded, new object[] { _BuildingAreaSID, _BuildingSID });
                }
                mBuildingAreaItemData.BuildingItemData.Upgrade();
                this.UnlockInteractiveBuildingS(false);
                ErlArray array = _ReturnAward as ErlArray;
                List<AwardData> list = PlayerModel.Inst.ParseAward(array, 2);
                // LV is read after Upgrade(), so this branch covers a resource building whose
                // level is now 1. Its output clock starts at the current second and the
                // full-storage push is scheduled from there.
                if (this.IsResourceBuilding((BuildingSID) ((int) _BuildingSID)) && (mBuildingAreaItemData.BuildingItemData.LV == 1))
                {
                    mBuildingAreaItemData.BuildingItemData.OutputStartTime = TimeKit.GetSecondTime();
                    int endTime = mBuildingAreaItemData.BuildingItemData.OutputStartTime + mBuildingAreaItemData.BuildingItemData.GetNullToFullOutputTime();
                    if (endTime > 0)
                    {
                        string psb_Local_Push_Content = Lang.get("MSGQueue_SDKPUSHTip2", new object[] { mBuildingAreaItemData.BuildingItemData.LV, mBuildingAreaItemData.BuildingItemData.GetName() });
                        LocalPushModel.Inst.SendLocalPush(PushType.PUSH_RES_BUILD_FULL, psb_Local_Push_Content, endTime, 0x7a120 + this.GetResBuildingPushSID(mBuildingAreaItemData.BuildingItemData.SID));
                    }
                    Main.Inst.GlobalEvent.DispatchEvent(eName.HideBuildingBuildCircle, new object[0]);
                }
                // The instant path charges RMB only when the server reports a positive cost and
                // removes the queue entry here; the timed path leaves removal to QueueChange
                // listeners.
                if (_UpgradeType == BuildingOperatorType.DirectlyFinish)
                {
                    if (_CostRMB > 0)
                    {
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, (long) _CostRMB);
                    }
                    MSGQuequeManager.Inst.RemoveFromMSGQueue(_BuildingSID, MSGQueueType.BuildingUpgrade);
                }
                else
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, new object[] { MSGQueueType.BuildingUpgrade, _BuildingSID });
                }
                // Level 1 reads as "built" for resource buildings and as "unlocked" for other
                // buildings; any higher level reads as "upgraded". For example, a LV 3 building
                // gets the level text, a space, its name and the upgrade-finish string.
                string psb_Broadcast_Event_Content = Lang.get("Common_Level_4", new object[] { mBuildingAreaItemData.BuildingItemData.LV }) + " " + mBuildingAreaItemData.BuildingItemData.GetName() + ((mBuildingAreaItemData.BuildingItemData.LV == 1) ? (this.IsResourceBuilding((BuildingSID) ((int) mBuildingAreaItemData.BuildingItemData.SID)) ? Lang.get("BuildingUpgrade_BuildFinish", new object[0]) : Lang.get("BuildingUpgrade_UnlockFinish", new object[0])) : Lang.get("BuildingUpgrade_UpgradeFinish", new object[0]));
                PopViewManager.Instance.ShowFloatView(psb_Broadcast_Event_Content, 0.5f, 0f, false);
                if (list.Count > 0)
                {
                    // Only the first parsed award is shown, and the 0.9 second delay puts it after
                    // the text float.
                    TimerManager.AddTimer(0.9f, delegate {
                        PopViewManager.Instance.ShowFloatView(new List<ItemData> { list[0].GetItemData }, 0.5f, false);
                    }, true, false);
                }
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// Des3 entries come first. Des2 always adds nothing, so the result equals the Des3 list.
        /// </summary>
        public List<KeyValuePair<string, string>> GetUpgradeItemPairDes(BuildingItemData mBuildingItemData, int lv, bool isShowOffset)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.AddRange(this.GetUpgradeItemPairDes3(mBuildingItemData, lv, isShowOffset));
            list.AddRange(this.GetUpgradeItemPairDes2(mBuildingItemData, lv, isShowOffset));
            return list;
        }

        /// <summary>
        /// Always returns a new empty list, whatever the arguments are.
        /// </summary>
        public List<KeyValuePair<string, string>> GetUpgradeItemPairDes2(BuildingItemData mBuildingItemData, int lv, bool isShowOffset = true)
        {
            return new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// In offset mode each value is shown as a "+" gain from lv to lv+1; otherwise the value at
        /// lv is shown as an absolute number. A building being dismantled gets no EXP or award
        /// factor lines. Types with empty cases, and types not listed, add nothing beyond those two
        /// lines.
        /// </summary>
        public List<KeyValuePair<string, string>> GetUpgradeItemPairDes3(BuildingItemData mBuildingItemData, int lv, bool isShowOffset = true)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            if (!mBuildingItemData.IsInDismantle())
            {
                list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_Title_1", new object[0]), "+" + mBuildingItemData.GetLordAddEXP(lv, isShowOffset)));
                list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_Title_2", new object[0]), "+" + mBuildingItemData.GetAwardcasfactor(lv, isShowOffset)));
            }
            switch (mBuildingItemData.BuildingType)
            {
                case BuildingType.Sawmill:
                case BuildingType.IronMine:
                case BuildingType.StonePit:
                case BuildingType.Cropland:
                case BuildingType.House:
                    // The offset compares lv+1 with lv, both with promotion. For example, storage
                    // limits of 1500 and 1000 show "+500". The absolute value is taken without
                    // promotion.
                    list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_ResourceDisplay_1", new object[0]), isShowOffset ? ("+" + (mBuildingItemData.GetStorageLimit(lv + 1, true) - mBuildingItemData.GetStorageLimit(lv, true))) : mBuildingItemData.GetStorageLimit(lv, false).ToString()));
                    list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_ResourceDisplay_2", new object[0]), isShowOffset ? ("+" + (mBuildingItemData.GetOutputRate(lv + 1, true) - mBuildingItemData.GetOutputRate(lv, true))) : mBuildingItemData.GetOutputRate(lv, false).ToString()));
                    break;

                case BuildingType.WareHouse:
                    // WarehouseData receives isShowOffset for both of its flag parameters.
                    list.AddRange(((WarehouseData) mBuildingItemData).GetPromotion(lv, isShowOffset, isShowOffset));
                    break;

                case BuildingType.TechnologyAcademy:
                    list.AddRange(TechnologyModel.Instance.GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.Barrack:
                    list.AddRange(((BarracksData) mBuildingItemData).GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.Invalides:
                    list.AddRange(InvalidesModel.Inst.GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.DefensiveWall:
                    list.AddRange(CityDefenceModel.Instance.GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.EagleTower:
                    list.AddRange(EagleTowerModel.Inst.GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.DrillGround:
                    list.AddRange(DrillGroundModel.Inst.GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.WarHall:
                    list.AddRange(WarHallModel.Inst.GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.TradeDock:
                    list.AddRange(((TradeDockData) mBuildingItemData).GetPromotion(lv, isShowOffset));
                    break;

                case BuildingType.Portal:
                    break;

                case BuildingType.BulletinBoard:
                    break;

                case BuildingType.Sociaty:
                    break;

                case BuildingType.MagicDragonNest:
                    break;

                case BuildingType.Lottery:
                    break;

                case BuildingType.Altar:
                    break;

                case BuildingType.MarketPlace:
                    break;
            }
            return list;
        }

        /// <summary>
        /// Returns -1 when no area holds the SID, while the max level, speed and name getters below
        /// fall back to 0 or an empty string.
        /// </summary>
        public int GetBuildingLv(BuildingSID _Building)
        {
            BuildingItemData mBuildingItemData = this.GetMatchBuildingModel(_Building);
            if (mBuildingItemData != null)
            {
                return mBuildingItemData.LV;
            }
            return -1;
        }

        public int GetBuildingMaxLevel(BuildingSID _buildingSid)
        {
            BuildingItemData matchBuildingModel = this.GetMatchBuildingModel(_buildingSid);
            if (matchBuildingModel != null)
            {
                return matchBuildingModel.GetMaxLV();
            }
            return 0;
        }

        public string GetBuildingName(BuildingSID _Building)
        {
            BuildingItemData mBuildingItemData = this.GetMatchBuildingModel(_Building);
            if (mBuildingItemData == null)
            {
                return "";
            }
            return mBuildingItemData.GetName();
        }

        public int GetBuildingSpeed(BuildingSID _buildingSid, int lv)
        {
            BuildingItemData matchBuildingModel = this.GetMatchBuildingModel(_buildingSid);
            if (matchBuildingModel != null)
            {
                return matchBuildingModel.GetBuildingSpeed(lv);
            }
            return 0;
        }

        /// <summary>
        /// For the four resource kinds and houses this returns the manager's own list, so a caller
        /// that adds or removes entries changes the manager's grouping. The single-building kinds
        /// and any unknown type get a new list each call.
        /// </summary>
        public List<BuildingSID> GetTypeBuildingSIDS(int _Type)
        {
            List<BuildingSID> list = new List<BuildingSID>();
            switch (((BuildingType) _Type))
            {
                case BuildingType.LordMansion:
                    list.Add(BuildingSID.LordMansion);
                    return list;

                case BuildingType.Sawmill:
                    return this.mSawmillS;

                case BuildingType.IronMine:
                    return this.mIronMineS;

                case BuildingType.StonePit:
                    return this.mStonePitS;

                case BuildingType.Cropland:
                    return this.mCropLandS;

                case BuildingType.WareHouse:
                    list.Add(BuildingSID.WareHouse);
                    return list;

                case BuildingType.House:
                    return this.mHouseS;

                case BuildingType.DefensiveWall:
                    list.Add(BuildingSID.DefensiveWall);
                    return list;

                case BuildingType.Barrack:
                    list.Add(BuildingSID.Barrack);
                    return list;

                case BuildingType.Invalides:
                    list.Add(BuildingSID.Invalides);
                    return list;

                case BuildingType.TechnologyAcademy:
                    list.Add(BuildingSID.TechnologyAcademy);
                    return list;

                case BuildingType.Lottery:
                    list.Add(BuildingSID.Lottery);
                    return list;

                case BuildingType.Altar:
                    list.Add(BuildingSID.Altar);
                    return list;

                case BuildingType.MarketPlace:
                    list.Add(BuildingSID.MarketPlace);
                    return list;

                case BuildingType.Portal:
                    list.Add(BuildingSID.Portal);
                    return list;

                case BuildingType.BulletinBoard:
                    list.Add(BuildingSID.BulletinBoard);
                    return list;

                case BuildingType.Sociaty:
                    list.Add(BuildingSID.Sociaty);
                    return list;

                case BuildingType.MagicDragonNest:
                    list.Add(BuildingSID.MagicDragonNest);
                    return list;

                case BuildingType.WarHall:
                    list.Add(BuildingSID.WarHall);
                    return list;

                case BuildingType.TradeDock:
                    list.Add(BuildingSID.TradeDock);
                    return list;

                case BuildingType.HeroPalace:
                    list.Add(BuildingSID.HeroPalace);
                    return list;

                case BuildingType.DrillGround:
                    list.Add(BuildingSID.DrillGround);
                    return list;

                case BuildingType.KnightGlory:
                    list.Add(BuildingSID.KnightGlory);
                    return list;

                case BuildingType.Carnival:
                    list.Add(BuildingSID.Carnival);
                    return list;

                case BuildingType.EagleTower:
                    list.Add(BuildingSID.EagleTower);
                    return list;
            }
            return list;
        }

        /// <summary>
        /// Returns the shared list for the five resource kinds and a new empty list for any other
        /// value; callers must not change the returned list.
        /// </summary>
        public List<BuildingSID> GetTypeResBuildding(ResBuildingType _ResType)
        {
            if (_ResType == ResBuildingType.House)
            {
                return this.mHouseS;
            }
            if (_ResType == ResBuildingType.CropLand)
            {
                return this.mCropLandS;
            }
            if (_ResType == ResBuildingType.StonePit)
            {
                return this.mStonePitS;
            }
            if (_ResType == ResBuildingType.Sawmill)
            {
                return this.mSawmillS;
            }
            if (_ResType == ResBuildingType.IronMine)
            {
                return this.mIronMineS;
            }
            return new List<BuildingSID>();
        }

        /// <summary>
        /// Finds the group that contains the SID, checking the groups in this order. A SID in no
        /// group yields a new one-element list holding that SID, so the result is never empty.
        /// </summary>
        public List<BuildingSID> GetSameTypeResBuildding(BuildingSID _BuildingSID)
        {
            if (this.mHouseS.Contains(_BuildingSID))
            {
                return this.mHouseS;
            }
            if (this.mCropLandS.Contains(_BuildingSID))
            {
                return this.mCropLandS;
            }
            if (this.mStonePitS.Contains(_BuildingSID))
            {
                return this.mStonePitS;
            }
            if (this.mSawmillS.Contains(_BuildingSID))
            {
                return this.mSawmillS;
            }
            if (this.mIronMineS.Contains(_BuildingSID))
            {
                return this.mIronMineS;
            }
            List<BuildingSID> ret = new List<BuildingSID>();
            ret.Add(_BuildingSID);
            return ret;
        }

        /// <summary>
        /// Maps any member of a group to the group's first SID. For example, every Sawmill_n gives
        /// the value of Sawmill_1, while a SID outside the groups maps to itself. The long is
        /// narrowed to int before the enum cast.
        /// </summary>
        public int GetResBuildingPushSID(long _ResBuildingSID)
        {
            return (int) this.GetSameTypeResBuildding((BuildingSID) ((int) _ResBuildingSID))[0];
        }

        /// <summary>
        /// Linear scan that stops at the first area whose SID matches, since returning false ends
        /// the Foreach. The -1 guard means a lookup for -1 returns null instead of an empty area.
        /// </summary>
        public BuildingItemData GetMatchBuildingModel(long _BuildingSID)
        {
            BuildingItemData ret = null;
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                if ((value.BuildingItemData.SID != -1L) && (value.BuildingItemData.SID == _BuildingSID))
                {
                    ret = value.BuildingItemData;
                    return false;
                }
                return true;
            });
            return ret;
        }

        public BuildingItemData GetMatchBuildingModel(BuildingSID _Building)
        {
            return this.GetMatchBuildingModel((long) _Building);
        }

        /// <summary>
        /// Returns null for an unknown area id, and many callers in this class use the result
        /// without checking.
        /// </summary>
        public BuildingAreaItemData GetMatchBuildingAreaModel(long _BuildingAreaSID)
        {
            if (this.mBuildingAreaModel.ContainsKey(_BuildingAreaSID))
            {
                return this.mBuildingAreaModel[_BuildingAreaSID];
            }
            return null;
        }

        public BuildingAreaItemData GetMatchBuildingAreaModelByBuildingSID(BuildingSID _BuildingSID)
        {
            return this.GetMatchBuildingAreaModelByBuildingSID((long) _BuildingSID);
        }

        /// <summary>
        /// Unlike GetMatchBuildingModel there is no -1 guard, so a lookup for -1 returns the first
        /// empty area met in map order. Returns null when nothing matches.
        /// </summary>
        public BuildingAreaItemData GetMatchBuildingAreaModelByBuildingSID(long _BuildingSID)
        {
            BuildingAreaItemData waitReturn = null;
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                BuildingAreaItemData item = this.GetMatchBuildingAreaModel(key);
                if (item.BuildingItemData.SID == _BuildingSID)
                {
                    waitReturn = item;
                    return false;
                }
                return true;
            });
            return waitReturn;
        }

        /// <summary>
        /// A linked role is keyed once. Dictionary.Add throws ArgumentException if the same role
        /// key is linked to two placed buildings, so each role may be linked to one building only.
        /// </summary>
        public Dictionary<RoleData, BuildingAreaItemData> GetAllLinkRoleBuilding()
        {
            Dictionary<RoleData, BuildingAreaItemData> ret = new Dictionary<RoleData, BuildingAreaItemData>();
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                if ((value.BuildingItemData.SID != -1L) && (value.BuildingItemData.LinkRole != null))
                {
                    ret.Add(value.BuildingItemData.LinkRole, value);
                }
                return true;
            });
            return ret;
        }

        /// <summary>
        /// Compares by sid, not by reference, so a different RoleData object with the same sid
        /// still counts as linked.
        /// </summary>
        public bool IsHasSameSIDRoleInlink(RoleData _ComparaRole)
        {
            Dictionary<RoleData, BuildingAreaItemData> roleBuildingDict = this.GetAllLinkRoleBuilding();
            List<RoleData> tmdRoleKeys = new List<RoleData>(roleBuildingDict.Keys);
            for (int i = 0; i < tmdRoleKeys.Count; i++)
            {
                if (tmdRoleKeys[i].sid == _ComparaRole.sid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a linked role with the same sid that is not the excepted sid. If the
        /// compared role's sid equals _ExceptRoleSID, the result is always false.
        /// </summary>
        public bool IsHasSameSIDRoleInlinkAndExcept(RoleData _ComparaRole, long _ExceptRoleSID)
        {
            Dictionary<RoleData, BuildingAreaItemData> roleBuildingDict = this.GetAllLinkRoleBuilding();
            List<RoleData> tmdRoleKeys = new List<RoleData>(roleBuildingDict.Keys);
            for (int i = 0; i < tmdRoleKeys.Count; i++)
            {
                if ((tmdRoleKeys[i].sid == _ComparaRole.sid) && (tmdRoleKeys[i].sid != _ExceptRoleSID))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsHasSameSIDRoleInlink(long sid)
        {
            Dictionary<RoleData, BuildingAreaItemData> roleBuildingDict = this.GetAllLinkRoleBuilding();
            List<RoleData> tmdRoleKeys = new List<RoleData>(roleBuildingDict.Keys);
            for (int i = 0; i < tmdRoleKeys.Count; i++)
            {
                if (tmdRoleKeys[i].sid == sid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns two lists: index 0 holds function buildings and index 1 holds resource
        /// buildings. An area qualifies only if it is not empty, is unlocked, is not the SID
        /// 0x7531, is not interactive, and its config allows dispatch. Each list keeps only the
        /// first area met, in map order, for each BuildingType.
        /// </summary>
        public List<BuildingAreaItemData>[] GetBuildingLinkBuildingS()
        {
            List<BuildingAreaItemData> _FunctionBuildings = new List<BuildingAreaItemData>();
            List<BuildingAreaItemData> _ResoureceBuildings = new List<BuildingAreaItemData>();
            List<BuildingAreaItemData>[] temLinkBuildings = new List<BuildingAreaItemData>[] { _FunctionBuildings, _ResoureceBuildings };
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                if ((!value.IsEmptyArea() && value.BuildingItemData.IsUnLock()) && (((int) value.BuildingItemData.SID) != 0x7531))
                {
                    if (this.IsInteractiveBuilding((BuildingSID) value.BuildingItemData.SID))
                    {
                        return true;
                    }
                    if (!value.BuildingItemData.ConfigData.IsCanDispatch)
                    {
                        return true;
                    }
                    if (this.IsResourceBuilding((BuildingSID) ((int) value.BuildingItemData.SID)))
                    {
                        // The inner loop runs to the end even after a match; the result only
                        // decides whether this building type is already represented.
                        bool isSame = false;
                        for (int j = 0; j < _ResoureceBuildings.Count; j++)
                        {
                            if (_ResoureceBuildings[j].BuildingItemData.BuildingType == value.BuildingItemData.BuildingType)
                            {
                                isSame = true;
                            }
                        }
                        if (!isSame)
                        {
                            _ResoureceBuildings.Add(value);
                        }
                        return true;
                    }
                    bool isReapet = false;
                    for (int i = 0; i < _FunctionBuildings.Count; i++)
                    {
                        if (_FunctionBuildings[i].BuildingItemData.BuildingType == value.BuildingItemData.BuildingType)
                        {
                            isReapet = true;
                        }
                    }
                    if (!isReapet)
                    {
                        _FunctionBuildings.Add(value);
                    }
                }
                return true;
            });
            return temLinkBuildings;
        }

        /// <summary>
        /// Maps a resource to the building kind that produces it; every other ResType, including
        /// Res_Money, returns 0 at once. The initial CropLand value is always overwritten before
        /// use.
        /// </summary>
        public int GetTotalOutputRate(ResType _ResType, bool _AddPromotion)
        {
            ResBuildingType _SameType = ResBuildingType.CropLand;
            switch (_ResType)
            {
                case ResType.Res_Wood:
                    _SameType = ResBuildingType.Sawmill;
                    break;

                case ResType.Res_Forage:
                    _SameType = ResBuildingType.CropLand;
                    break;

                case ResType.Res_Mineral:
                    _SameType = ResBuildingType.StonePit;
                    break;

                case ResType.Res_Iron:
                    _SameType = ResBuildingType.IronMine;
                    break;

                default:
                    return 0;
            }
            return this.GetTotalOutputRate(_SameType, _AddPromotion);
        }

        /// <summary>
        /// Adds each placed building's rate at its current level. For example, three placed
        /// croplands at 10, 20 and 30 give 60, and unplaced SIDs in the group add nothing.
        /// </summary>
        public int GetTotalOutputRate(ResBuildingType _ResType, bool _AddPromotion)
        {
            int totalRate = 0;
            List<BuildingSID> mResBuildingSIDS = this.GetTypeResBuildding(_ResType);
            for (int i = 0; i < mResBuildingSIDS.Count; i++)
            {
                BuildingItemData mResBuildingItemData = this.GetMatchBuildingModel(mResBuildingSIDS[i]);
                if (mResBuildingItemData != null)
                {
                    totalRate += mResBuildingItemData.GetOutputRate(mResBuildingItemData.LV, _AddPromotion);
                }
            }
            return totalRate;
        }

        /// <summary>
        /// Uses the same four area ids as mHouseAreaId, so the two must be kept in step when areas
        /// change.
        /// </summary>
        public bool IsInnerResouceBuilding(long _BuildingAreaID)
        {
            return ((_BuildingAreaID == 0x4e38L) || (_BuildingAreaID == 0x4e39L) || (_BuildingAreaID == 0x4e3aL) || (_BuildingAreaID == 0x4e3bL));
        }

        /// <summary>
        /// True when the SID is in any of the five groups; houses count as resource buildings here.
        /// </summary>
        public bool IsResourceBuilding(BuildingSID _BuildingType)
        {
            return ((((this.IsHouseBuilding(_BuildingType) || this.IsSawmillBuilding(_BuildingType)) || this.IsStonePitBuilding(_BuildingType)) || this.IsIronMineBuilding(_BuildingType)) || this.IsCroplandBuilding(_BuildingType));
        }

        /// <summary>
        /// Houses are not in this check. The area's config row must exist, because BuildType is
        /// read from the lookup without a null check, and the area must allow more than one build
        /// type.
        /// </summary>
        public bool IsAbleDismantle(BuildingSID _BuildingSID, long _buildingAraeSid)
        {
            return (((this.mIronMineS.Contains(_BuildingSID) || this.mCropLandS.Contains(_BuildingSID)) || this.mStonePitS.Contains(_BuildingSID)) || this.mSawmillS.Contains(_BuildingSID)) && (ConfigManager.Instance.GetConfigFromDic<BuildingAreaConfig>(_buildingAraeSid, null).BuildType.Length > 1);
        }

        public bool IsHouseBuilding(BuildingSID _BuildingType)
        {
            return this.mHouseS.Contains(_BuildingType);
        }

        public bool IsSawmillBuilding(BuildingSID _BuildingType)
        {
            return this.mSawmillS.Contains(_BuildingType);
        }

        public bool IsIronMineBuilding(BuildingSID _BuildingType)
        {
            return this.mIronMineS.Contains(_BuildingType);
        }

        public bool IsStonePitBuilding(BuildingSID _BuildingType)
        {
            return this.mStonePitS.Contains(_BuildingType);
        }

        public bool IsCroplandBuilding(BuildingSID _BuildingType)
        {
            return this.mCropLandS.Contains(_BuildingType);
        }

        /// <summary>
        /// Counts placed, unlocked buildings of the kind at or above the level. For example, levels
        /// 5, 3 and 4 with a need of 4 give 2. The temporary list is only used for its count.
        /// </summary>
        public int GetResBuildingReachLVCountBy(ResBuildingType _ResBuildingType, int _NeedReachLV)
        {
            List<BuildingSID> SIDS = this.GetAssignResBuildingSIDBy(_ResBuildingType);
            List<BuildingSID> tempSids = new List<BuildingSID>();
            for (int i = 0; i < SIDS.Count; i++)
            {
                BuildingItemData temModelData = this.GetMatchBuildingModel(SIDS[i]);
                if (((temModelData != null) && temModelData.IsUnLock()) && (temModelData.LV >= _NeedReachLV))
                {
                    tempSids.Add(SIDS[i]);
                }
            }
            return tempSids.Count;
        }

        /// <summary>
        /// Among unlocked buildings below the level, this keeps the highest level. The strict
        /// comparison keeps the first of any ties, so levels 2, 4 and 4 with a limit of 5 return
        /// the first level-4 area. When none qualify, it falls back to an area where a new building
        /// of the kind can go. The value returned is an area SID, not a building SID.
        /// </summary>
        public long GetAnyResBuildingLessThan(ResBuildingType _ResBuildingType, int _LessThanLV)
        {
            List<BuildingSID> SIDS = this.GetAssignResBuildingSIDBy(_ResBuildingType);
            long sid = 0L;
            List<long> tempAreaSids = new List<long>();
            int temMinLV = int.MinValue;
            for (int i = 0; i < SIDS.Count; i++)
            {
                BuildingAreaItemData temModelData = this.GetMatchBuildingAreaModelByBuildingSID(SIDS[i]);
                if (((temModelData != null) && temModelData.BuildingItemData.IsUnLock()) && (temModelData.BuildingItemData.LV < _LessThanLV))
                {
                    if (temModelData.BuildingItemData.LV > temMinLV)
                    {
                        temMinLV = temModelData.BuildingItemData.LV;
                        sid = temModelData.BuildingAreaSID;
                    }
                    tempAreaSids.Add(temModelData.BuildingAreaSID);
                }
            }
            if (tempAreaSids.Count <= 0)
            {
                sid = this.GetAnyResBuildingCanUnlock(_ResBuildingType);
            }
            return sid;
        }

        /// <summary>
        /// Translates ResBuildingType to BuildingType; values outside the five kinds return -1.
        /// </summary>
        public long GetAnyResBuildingCanUnlock(ResBuildingType _ResBuildingType)
        {
            switch (_ResBuildingType)
            {
                case ResBuildingType.House:
                    return this.GetAnyResBuildingCanUnlock(BuildingType.House);

                case ResBuildingType.Sawmill:
                    return this.GetAnyResBuildingCanUnlock(BuildingType.Sawmill);

                case ResBuildingType.IronMine:
                    return this.GetAnyResBuildingCanUnlock(BuildingType.IronMine);

                case ResBuildingType.StonePit:
                    return this.GetAnyResBuildingCanUnlock(BuildingType.StonePit);

                case ResBuildingType.CropLand:
                    return this.GetAnyResBuildingCanUnlock(BuildingType.Cropland);
            }
            return -1L;
        }

        /// <summary>
        /// Prefers the first empty area that can be built now. Otherwise it returns the out value,
        /// which is the matching empty area with the lowest precondition, or the map's first area
        /// when no empty area matches.
        /// </summary>
        public long GetAnyResBuildingCanUnlock(BuildingType _ResBuildingType)
        {
            long nextBuldingAreaSID;
            List<BuildingAreaItemData> tempCanUpgradeAreaS = this.GetTotalCanBuildBuildingArea(_ResBuildingType, out nextBuldingAreaSID);
            if (tempCanUpgradeAreaS.Count == 0)
            {
                return nextBuldingAreaSID;
            }
            return tempCanUpgradeAreaS[0].BuildingAreaSID;
        }

        /// <summary>
        /// The five kinds get the shared lists; any other value gets a new empty list.
        /// </summary>
        private List<BuildingSID> GetAssignResBuildingSIDBy(ResBuildingType _ResBuildingType)
        {
            List<BuildingSID> SIDS = new List<BuildingSID>();
            switch (_ResBuildingType)
            {
                case ResBuildingType.House:
                    SIDS = this.mHouseS;
                    break;

                case ResBuildingType.CropLand:
                    SIDS = this.mCropLandS;
                    break;

                case ResBuildingType.Sawmill:
                    SIDS = this.mSawmillS;
                    break;

                case ResBuildingType.IronMine:
                    SIDS = this.mIronMineS;
                    break;

                case ResBuildingType.StonePit:
                    SIDS = this.mStonePitS;
                    break;
            }
            return SIDS;
        }

        /// <summary>
        /// A full warehouse blocks harvesting for everything except money: the player is guided to
        /// the building and shown a tip, and no request is sent. Otherwise the target is the whole
        /// group when _IsHarvestSameType is set, or this building alone, filtered to unlocked
        /// buildings not being dismantled. The first lookup must find a building, because its
        /// output type is read without a null check.
        /// </summary>
        public void HarvestResource(long _BuildingSID, bool _IsHarvestSameType, CallBack _CallBack = null)
        {
            BuildingItemData mBuildingItemData = this.GetMatchBuildingModel(_BuildingSID);
            ResType outputResType = (ResType) mBuildingItemData.GetOutputType();
            if ((outputResType != ResType.Res_Money) && WarehouseModel.Inst.IsOverflow(outputResType))
            {
                FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction((BuildingSID) _BuildingSID, null);
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip11", new object[0]), 0.5f, 0f, false);
            }
            else
            {
                List<BuildingSID> mResBuildingSIDS;
                if (_IsHarvestSameType)
                {
                    mResBuildingSIDS = this.GetSameTypeResBuildding((BuildingSID) ((int) _BuildingSID));
                }
                else
                {
                    List<BuildingSID> list = new List<BuildingSID> {
                        (BuildingSID) ((int) _BuildingSID)
                    };
                    mResBuildingSIDS = list;
                }
                List<BuildingItemData> needHarvestData = new List<BuildingItemData>();
                for (int i = 0; i < mResBuildingSIDS.Count; i++)
                {
                    BuildingItemData temData = this.GetMatchBuildingModel(mResBuildingSIDS[i]);
                    if (((temData != null) && temData.IsUnLock()) && !temData.IsInDismantle())
                    {
                        needHarvestData.Add(temData);
                    }
                }
                StringBuilder sBuilder = new StringBuilder();
                for (int j = 0; j < needHarvestData.Count; j++)
                {
                    sBuilder.Append(needHarvestData[j].SID.ToString());
                    sBuilder.Append(",");
                }
                // Drops the trailing comma, so two buildings "x," and "y," become "x,y". At least
                // one building must qualify; with an empty builder, Remove(-1, 1) throws
                // ArgumentOutOfRangeException.
                sBuilder.Remove(sBuilder.Length - 1, 1);
                // The server's start time becomes every harvested building's new OutputStartTime.
                // The seconds since each old start are gathered for the harvest fly animation; for
                // example, an old start of 1000 and a current time of 1600 record 600. Each
                // building's full-storage push is rescheduled and its red point is refreshed.
                GameNetBase.getNet<BuildingNet>().HarvestResource(sBuilder.ToString(), delegate (int _StartTime, object _ReturnAward) {
                    ErlArray array = _ReturnAward as ErlArray;
                    // The sound id depends on the output resource type. Types not listed keep the
                    // first value.
                    long sid = 12L;
                    switch (outputResType)
                    {
                        case ResType.Res_Wood:
                            sid = 12L;
                            break;

                        case ResType.Res_Forage:
                            sid = 13L;
                            break;

                        case ResType.Res_Iron:
                            sid = 14L;
                            break;

                        case ResType.Res_Mineral:
                            sid = 15L;
                            break;

                        case ResType.Res_Money:
                            sid = 0x10L;
                            break;
                    }
                    GameAudioManager.Inst.PlayAudioByID(sid, false, null);
                    List<int> removeSecs = new List<int>();
                    int currentTime = TimeKit.GetSecondTime();
                    for (int k = 0; k < needHarvestData.Count; k++)
                    {
                        BuildingItemData harvestItemData = needHarvestData[k];
                        removeSecs.Add(currentTime - harvestItemData.OutputStartTime);
                        harvestItemData.OutputStartTime = _StartTime;
                        int temEndTime = harvestItemData.OutputStartTime + harvestItemData.GetNullToFullOutputTime();
                        if (temEndTime > 0)
                        {
                            string psb_Local_Push_Content = Lang.get("MSGQueue_SDKPUSHTip2", new object[] { harvestItemData.LV, harvestItemData.GetName() });
                            LocalPushModel.Inst.SendLocalPush(PushType.PUSH_RES_BUILD_FULL, psb_Local_Push_Content, temEndTime, 0x7a120 + this.GetResBuildingPushSID(harvestItemData.SID));
                        }
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, new object[] { RedPointType.BuildingBubble_Resource, harvestItemData.SID });
                    }
                    Main.Inst.GlobalEvent.DispatchEvent(MainGame.OneKeyShowHarvestFly, new object[] { needHarvestData, removeSecs });
                    List<AwardData> returnAward = PlayerModel.Inst.ParseAward(array, 2);
                    if (returnAward.Count > 0)
                    {
                        // Only the first award's amount is shown, under the item id given by the
                        // output resource type.
                        PopViewManager.Instance.ShowFloatView(new List<ItemData> { ItemData.GetNewItemData((long) outputResType, null, returnAward[0].num) }, 0.5f, false);
                    }
                    if (_CallBack != null)
                    {
                        _CallBack();
                    }
                });
            }
        }

        /// <summary>
        /// Walks every BuildingSID enum value and counts placed buildings that are not fake. An
        /// interactive building above level 0 adds only its level 1 factor; any other building adds
        /// factors for levels 1 through LV, so LV 3 gives factor(1) + factor(2) + factor(3).
        /// </summary>
        public int GetAllBuildingSAwardcasfactor()
        {
            int total = 0;
            foreach (BuildingSID sid in Enum.GetValues(typeof(BuildingSID)))
            {
                BuildingItemData mBuildingItemData = this.GetMatchBuildingModel((long) sid);
                if ((mBuildingItemData != null) && !mBuildingItemData.IsFake)
                {
                    if (this.IsInteractiveBuilding(sid) && (mBuildingItemData.LV > 0))
                    {
                        total += mBuildingItemData.GetAwardcasfactor(1, false);
                    }
                    else
                    {
                        for (int i = 0; i < mBuildingItemData.LV; i++)
                        {
                            total += mBuildingItemData.GetAwardcasfactor(i + 1, false);
                        }
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// The base queue count from the current VIP config plus the number of temporary building
        /// queues.
        /// </summary>
        public int GetBuildingUpgradeQueueCount()
        {
            return (VIPModel.Inst.GetCurrentBaseConfig().BuildingQueue + TempQueueManagement.Instance.GetCountByQueueTypeEnum(QueueTypeEnum.Building));
        }

        /// <summary>
        /// Empty areas carry SID -1, which GetMatchBuildingModel never matches, so IsCanUpgrade
        /// rejects them. LordMansion is returned when no candidate exists.
        /// </summary>
        public BuildingSID RandomCanUpgradeBuilding()
        {
            List<long> tempuilidUpgaradeBuildingSID = new List<long>();
            foreach (long tempBuildingAreaSID in this.mBuildingAreaModel.Keys)
            {
                if (this.IsCanUpgrade(this.mBuildingAreaModel[tempBuildingAreaSID].BuildingItemData.SID))
                {
                    tempuilidUpgaradeBuildingSID.Add(this.mBuildingAreaModel[tempBuildingAreaSID].BuildingItemData.SID);
                }
            }
            if (tempuilidUpgaradeBuildingSID.Count == 0)
            {
                return BuildingSID.LordMansion;
            }
            // The float is drawn over 0 to count-1 and rounded up, so index 0 comes up only on an
            // exact 0.0 draw. For example, three candidates give a range of [0, 2]; a draw of 0.4
            // becomes index 1, and 2.0 becomes index 2.
            int randomIndex = Mathf.CeilToInt(UnityEngine.Random.Range(0f, (float) (tempuilidUpgaradeBuildingSID.Count - 1)));
            return (BuildingSID) ((int) tempuilidUpgaradeBuildingSID[randomIndex]);
        }

        /// <summary>
        /// The building must be placed, not interactive and not already in the upgrade queue; it
        /// then qualifies if it can unlock or can raise its level.
        /// </summary>
        private bool IsCanUpgrade(long _BuildingSID)
        {
            BuildingItemData temModelData = this.GetMatchBuildingModel(_BuildingSID);
            if (((temModelData != null) && !this.IsInteractiveBuilding((BuildingSID) ((int) _BuildingSID))) && !MSGQuequeManager.Inst.IsInMSGQueue(_BuildingSID, MSGQueueType.BuildingUpgrade, null))
            {
                if (temModelData.IsCanUnlock())
                {
                    return true;
                }
                if (temModelData.IsCanPromoteLV())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This has a side effect. An empty or fake plot with a single non-fixed build type that is
        /// not eligible gets the first buildable SID written into it and is marked IsFake, so it can
        /// appear as a building to build. FinishUpgrade and StartUpgradeOrDirectlyFinish clear
        /// IsFake once the building really exists.
        /// </summary>
        public List<BuildingAreaItemData> GetAllQuickQueueShowBuildings()
        {
            List<BuildingAreaItemData> ret = new List<BuildingAreaItemData>();
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                // The first branch takes real, non-interactive buildings that can unlock and are
                // below their max level. Fake plots are left to the second branch, so their
                // candidate SID is picked again on each call.
                if ((((value.BuildingItemData.SID != -1L) && !this.IsInteractiveBuilding((BuildingSID) ((int) value.BuildingItemData.SID))) && (value.BuildingItemData.IsCanUnlock() && !value.BuildingItemData.IsInMaxLV())) && !value.BuildingItemData.IsFake)
                {
                    ret.Add(value);
                }
                else if ((value.BaseConfig.BuildType.Length == 1) && ((value.BuildingItemData.SID == -1L) || value.BuildingItemData.IsFake))
                {
                    int hasBuildCount;
                    // Fixed plots with build type -1 are skipped; only plots restricted to one
                    // buildable type get a candidate.
                    if (value.BaseConfig.BuildType[0] != -1)
                    {
                        List<BuildingSID> canBulid = this.GetAreaNowCanBuildingSIDByBuildingType((BuildingType) value.BaseConfig.BuildType[0], out hasBuildCount, value.BuildingAreaSID);
                        if (canBulid.Count > 0)
                        {
                            // The candidate is written and IsFake is set even when the checks
                            // below keep the plot out of the result.
                            value.BuildingItemData.SID = (int) canBulid[0];
                            value.BuildingItemData.IsFake = true;
                            if (value.BuildingItemData.IsCanUnlock() && value.IsCanBuild())
                            {
                                ret.Add(value);
                            }
                        }
                    }
                }
                return true;
            });
            return ret;
        }

        /// <summary>
        /// A building that is already unlocked returns false at once. The scan does not stop early,
        /// so when several areas hold the SID, the last one in map order is checked. A SID that is
        /// in no area leaves index at -1 and gives false.
        /// </summary>
        public bool IsBuildingCanUnlockById(BuildingSID sid)
        {
            if (!this.IsLock(sid))
            {
                return false;
            }
            long index = -1L;
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                if (value.BuildingItemData.SID == ((int) sid))
                {
                    index = key;
                }
                return true;
            });
            BuildingAreaItemData buildingAreaItemData = null;
            if (index != -1L)
            {
                buildingAreaItemData = this.mBuildingAreaModel[index];
            }
            return (((((buildingAreaItemData != null) && (buildingAreaItemData.BuildingItemData.SID != -1L)) && !this.IsInteractiveBuilding((BuildingSID) ((int) buildingAreaItemData.BuildingItemData.SID))) && (!buildingAreaItemData.BuildingItemData.IsInUnlock() && buildingAreaItemData.BuildingItemData.IsCanUnlock())) && (!buildingAreaItemData.BuildingItemData.IsInMaxLV() && !buildingAreaItemData.BuildingItemData.IsFake));
        }

        /// <summary>
        /// The setter dispatches TempQueue_RedPointUpdate only when the value actually changes, so
        /// setting the same value again is silent.
        /// </summary>
        public bool MainHasCheckTempQueue
        {
            get
            {
                return this.mMainHasCheckTempQueue;
            }
            set
            {
                if (this.mMainHasCheckTempQueue != value)
                {
                    this.mMainHasCheckTempQueue = value;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TempQueue_RedPointUpdate, new object[0]);
                }
            }
        }

        /// <summary>
        /// Uses the same event and the same change-only rule as MainHasCheckTempQueue.
        /// </summary>
        public bool NeedShowCityQueueTempQueueRedPoint
        {
            get
            {
                return this.mNeedShowCityQueueTempQueueRedPoint;
            }
            set
            {
                if (this.mNeedShowCityQueueTempQueueRedPoint != value)
                {
                    this.mNeedShowCityQueueTempQueueRedPoint = value;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TempQueue_RedPointUpdate, new object[0]);
                }
            }
        }

        /// <summary>
        /// Creates the manager lazily on first access. After Dispose, the next access builds a
        /// fresh manager that reads config and subscribes again.
        /// </summary>
        public static BuildingManager Inst
        {
            get
            {
                if (mInst == null)
                {
                    mInst = new BuildingManager();
                }
                return mInst;
            }
        }

        /// <summary>
        /// Empty areas are ignored, and the scan stops at the first placed building below its max
        /// level. An empty map gives true.
        /// </summary>
        public bool IsAllBuildingReachMaxLevel()
        {
            bool ret = true;
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                if ((value.BuildingItemData.SID != -1L) && (value.BuildingItemData.GetMaxLV() > value.BuildingItemData.LV))
                {
                    ret = false;
                    return false;
                }
                return true;
            });
            return ret;
        }

        /// <summary>
        /// Returns building SIDs cast from each matching area's data, not area ids, in map order.
        /// </summary>
        public List<BuildingSID> GetAllTypeBuildingAreaSIDs(BuildingType buildingType)
        {
            List<BuildingSID> sids = new List<BuildingSID>();
            this.mBuildingAreaModel.Foreach(delegate (long key, BuildingAreaItemData value) {
                if (value.BuildingItemData.BuildingType == buildingType)
                {
                    sids.Add((BuildingSID) ((int) value.BuildingItemData.SID));
                }
                return true;
            });
            return sids;
        }

        /// <summary>
        /// A SID that is in no area counts as locked.
        /// </summary>
        public bool IsLock(BuildingSID sid)
        {
            BuildingItemData data = this.GetMatchBuildingModel(sid);
            if (data == null)
            {
                return true;
            }
            return !data.IsUnLock();
        }

        /// <summary>
        /// Reads index 0 without a size check, so the map must not be empty. Only empty areas that
        /// list the type are considered. The out value takes the lowest precondition, with the
        /// first area kept on ties; for example, preconditions 5, 3 and 3 pick the first area with
        /// 3.
        /// </summary>
        public List<BuildingAreaItemData> GetTotalCanBuildBuildingArea(BuildingType _ResBuildingType, out long _NextBuldingAreaSID)
        {
            List<BuildingAreaItemData> _TotalCanEmptyBuildingAreaS = new List<BuildingAreaItemData>();
            ArrayList<BuildingAreaItemData> _TotalArrayAreaItems = this.mBuildingAreaModel.Values;
            _NextBuldingAreaSID = _TotalArrayAreaItems[0].BuildingAreaSID;
            int minPrecondLV = 0x7fffffff;
            for (int i = 0; i < _TotalArrayAreaItems.Size; i++)
            {
                if (_TotalArrayAreaItems[i].IsEmptyArea())
                {
                    List<int> types = new List<int>(_TotalArrayAreaItems[i].BaseConfig.BuildType);
                    if (types.Contains((int) _ResBuildingType))
                    {
                        if (_TotalArrayAreaItems[i].IsCanBuild())
                        {
                            _TotalCanEmptyBuildingAreaS.Add(_TotalArrayAreaItems[i]);
                        }
                        if (minPrecondLV > _TotalArrayAreaItems[i].BaseConfig.Precondition)
                        {
                            minPrecondLV = _TotalArrayAreaItems[i].BaseConfig.Precondition;
                            _NextBuldingAreaSID = _TotalArrayAreaItems[i].BuildingAreaSID;
                        }
                    }
                }
            }
            return _TotalCanEmptyBuildingAreaS;
        }

        /// <summary>
        /// Houses count how many house SIDs are placed, then return only the SID paired with
        /// _areaId. An area id not in mHouseAreaId gives index -1, and the indexer then throws
        /// ArgumentOutOfRangeException. Other kinds return their group minus every SID already held
        /// by any area, fake ones included, in list order. For example, 21 croplands with 3 placed
        /// give 18 candidates and a count of 3.
        /// </summary>
        public List<BuildingSID> GetAreaNowCanBuildingSIDByBuildingType(BuildingType _BuildingType, out int _hasBuildCount, long _areaId)
        {
            List<BuildingSID> tempCanBuildingSIDs = new List<BuildingSID>();
            List<BuildingSID> tempSameTypeSid = new List<BuildingSID>();
            ArrayList<BuildingAreaItemData> _TotalArrayAreaItems = this.mBuildingAreaModel.Values;
            switch (_BuildingType)
            {
                case BuildingType.House:
                    tempSameTypeSid = this.mHouseS;
                    _hasBuildCount = 0;
                    for (int i = 0; i < tempSameTypeSid.Count; i++)
                    {
                        for (int j = 0; j < _TotalArrayAreaItems.Size; j++)
                        {
                            if (_TotalArrayAreaItems[j].BuildingItemData.SID == ((int) tempSameTypeSid[i]))
                            {
                                _hasBuildCount++;
                                break;
                            }
                        }
                    }
                    int index = this.mHouseAreaId.FindIndex(v => v == _areaId);
                    List<BuildingSID> houseSIDs = new List<BuildingSID> {
                        tempSameTypeSid[index]
                    };
                    return houseSIDs;

                case BuildingType.Cropland:
                    tempSameTypeSid = this.mCropLandS;
                    break;

                case BuildingType.Sawmill:
                    tempSameTypeSid = this.mSawmillS;
                    break;

                case BuildingType.IronMine:
                    tempSameTypeSid = this.mIronMineS;
                    break;

                case BuildingType.StonePit:
                    tempSameTypeSid = this.mStonePitS;
                    break;

                case BuildingType.WarHall:
                    tempSameTypeSid = this.mSpecialBuild;
                    break;
            }
            // Copies the group before removing entries, because tempSameTypeSid refers to the
            // manager's own list. Types not in the switch keep the empty list and return no
            // candidates with a count of 0.
            for (int i = 0; i < tempSameTypeSid.Count; i++)
            {
                BuildingSID buildingSid = tempSameTypeSid[i];
                tempCanBuildingSIDs.Add(buildingSid);
            }
            _hasBuildCount = 0;
            for (int i = 0; i < tempSameTypeSid.Count; i++)
            {
                for (int j = 0; j < _TotalArrayAreaItems.Size; j++)
                {
                    if (_TotalArrayAreaItems[j].BuildingItemData.SID == ((int) tempSameTypeSid[i]))
                    {
                        _hasBuildCount++;
                        tempCanBuildingSIDs.Remove(tempSameTypeSid[i]);
                        break;
                    }
                }
            }
            return tempCanBuildingSIDs;
        }

        /// <summary>
        /// A wrapper. The callback receives the technology SID together with the server's start
        /// time and end time.
        /// </summary>
        public void StartDevelopment(long _BuildingSID, long _TechnologySID, BuildingDevelopmentType _DevelopmentType, CallBack<long, int, int> _CallBack = null)
        {
            GameNetBase.getNet<BuildingNet>().StartDevelopment(_BuildingSID, _TechnologySID, (int) _DevelopmentType, delegate (int _UpgradeStartTime, int _EndTime) {
                if (_CallBack != null)
                {
                    _CallBack(_TechnologySID, _UpgradeStartTime, _EndTime);
                }
            });
        }

        /// <summary>
        /// Buildings whose output is money return without a request or callback. For the others,
        /// pending output is harvested first when the warehouse has room, and the dismantle request
        /// is sent from the harvest callback. When the warehouse is full it is sent at once, since
        /// harvesting would be refused. The building must be placed.
        /// </summary>
        public void StartDismantleOrDirectlyFinish(long _BuildingAreaSID, long _BuildingSID, BuildingOperatorType _UpgradeType, CallBack _CallBack = null)
        {
            BuildingItemData mBuildingItemData = this.GetMatchBuildingModel(_BuildingSID);
            ResType resType = (ResType)mBuildingItemData.GetOutputType();

            if (resType != ResType.Res_Money)
            {
                CallBack call = delegate ()
                {
                    // DirectlyFinish always uses slot 1. A timed dismantle takes a free slot
                    // computed when call runs, which is after any harvest reply.
                    int upgradeIdleQueuePosIndex = _UpgradeType == BuildingOperatorType.DirectlyFinish ? 1 : GetIdleBuildingQueuePos();
                    GameNetBase.getNet<BuildingNet>().DismantleBuilding(_BuildingAreaSID, _BuildingSID, ((int)_UpgradeType), upgradeIdleQueuePosIndex, delegate (int _UpgradeStartTime, int _UpgradeNeedTime, object _ReturnAward)
                    {
                        BuildingItemData temModelData = this.GetMatchBuildingModel(_BuildingSID);
                        // The instant path removes the queue entry, shows the text and the delayed
                        // first award, spends the parsed awards, clears the push, ends the
                        // dismantle on the area and dispatches DismantleBuilded. The area must
                        // exist in the map.
                        if (_UpgradeType == BuildingOperatorType.DirectlyFinish)
                        {
                            MSGQuequeManager.Inst.RemoveFromMSGQueue(_BuildingSID, MSGQueueType.BuildingDismantle);
                            BuildingAreaItemData temAreaModel = this.GetMatchBuildingAreaModel(_BuildingAreaSID);
                            GameAudioManager.Inst.PlayAudioByID(8L, false, null);
                            AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, new object[] { MSGQueueType.BuildingDismantle, _BuildingSID, null });
                            ErlArray award = _ReturnAward as ErlArray;
                            List<AwardData> returnAward = PlayerModel.Inst.ParseAward(award, 2);
                            string psb_Broadcast_Event_Content = Lang.get("BuildingDismantle_BuildDismantle", new object[0]);
                            string content = Lang.get("Common_Level_4", new object[] { temModelData.LV }) + temModelData.GetName() + psb_Broadcast_Event_Content;
                            PopViewManager.Instance.ShowFloatView(content, 0.5f, 0f, false);
                            if (returnAward.Count > 0)
                            {
                                TimerManager.AddTimer(0.9f, delegate ()
                                {
                                    PopViewManager.Instance.ShowFloatView(new List<ItemData>() { returnAward[0].GetItemData }, 0.5f, false);
                                }, true, false);
                            }
                            PlayerModel.Inst.UseCoinResource(returnAward);
                            LocalPushModel.Inst.CleanLocalPush(GetResBuildingPushSID(temAreaModel.BuildingItemData.SID));
                            temAreaModel.DismantleEnd();
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.DismantleBuilded, new object[] { _BuildingAreaSID });
                        }
                        else
                        {
                            GameAudioManager.Inst.PlayAudioByID(9L, false, null);
                            // The timed path adds a dismantle queue entry that starts at the
                            // current second, lasts the server's duration and records the slot
                            // chosen above.
                            MSGQueueItemData temQueueData = new MSGQueueItemData(MSGQueueType.BuildingDismantle, _BuildingSID, TimeKit.GetSecondTime(), _UpgradeNeedTime);
                            temQueueData.DisplayTitle = temModelData.GetName() + Lang.get("Common_Level_4", new object[] { temModelData.LV + 1 }) + "  ";
                            temQueueData.BuildingQueuePosIndex = upgradeIdleQueuePosIndex;
                            MSGQuequeManager.Inst.AddToMSGQueue(temQueueData);
                            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip15", new object[0]), 0.5f, 0f, false);
                        }
                        if (_CallBack != null)
                        {
                            _CallBack();
                        }
                    });
                };
                if (!WarehouseModel.Inst.IsOverflow(resType))
                {
                    Inst.HarvestResource(_BuildingSID, false, delegate {
                        call();
                    });
                    return;
                }
                call();
            }
        }

        /// <summary>
        /// DirectlyFinish always takes slot 1; a timed upgrade takes the first free slot at request
        /// time. The building and area must both exist when the reply arrives, because they are
        /// used without null checks. Buildings whose config allows dispatch have their dispatch
        /// data initialised on every successful request.
        /// </summary>
        public void StartUpgradeOrDirectlyFinish(long _BuildingAreaSID, long _BuildingSID, BuildingOperatorType _UpgradeType, CallBack _CallBack = null, bool isShowNotice = true)
        {
            int upgradeIdleQueuePosIndex = _UpgradeType == BuildingOperatorType.DirectlyFinish ? 1 : this.GetIdleBuildingQueuePos();
            GameNetBase.getNet<BuildingNet>().UpgradeBuilding(_BuildingAreaSID, _BuildingSID, (int) _UpgradeType, upgradeIdleQueuePosIndex, delegate (int _UpgradeStartTime, int _UpgradeNeedTime, object _ReturnAward) {
                BuildingItemData temModelData = this.GetMatchBuildingModel(_BuildingSID);
                BuildingAreaItemData temAreaModel = this.GetMatchBuildingAreaModel(_BuildingAreaSID);
                if (temModelData.ConfigData.IsCanDispatch)
                {
                    BuildingDispatchModel.Instance.InitBuildingDispatchData((BuildingSID) ((int) _BuildingSID));
                }
                if (_UpgradeType == BuildingOperatorType.DirectlyFinish)
                {
                    // Only the instant path turns a fake plot real here. On the timed path IsFake
                    // stays set until FinishUpgrade runs.
                    if (temAreaModel.BuildingItemData.IsFake)
                    {
                        temAreaModel.BuildingItemData.IsFake = false;
                        AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.HasBuilded, new object[] { _BuildingAreaSID, _BuildingSID });
                    }
                    GameAudioManager.Inst.PlayAudioByID(8L, false, null);
                    // The instant path charges gold ingots and raises the level at once.
                    // Interactive buildings are then re-checked with bInit false.
                    BuildingAccountingCenter.DeductGoldIngot(_BuildingSID, false, MSGQueueType.BuildingUpgrade);
                    temModelData.Upgrade();
                    this.UnlockInteractiveBuildingS(false);
                    AppMain.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, new object[] { MSGQueueType.BuildingUpgrade, _BuildingSID, null });
                    string psb_Broadcast_Event_Content = temModelData.LV == 1 ? (IsResourceBuilding((BuildingSID)temModelData.SID) ? Lang.get("BuildingUpgrade_BuildFinish", new object[0]) : Lang.get("BuildingUpgrade_UnlockFinish", new object[0])) : Lang.get("BuildingUpgrade_UpgradeFinish", new object[0]);
                    string content = Lang.get("Common_Level_4", new object[] { temModelData.LV }) + temModelData.GetName() + psb_Broadcast_Event_Content;
                    ErlArray award = _ReturnAward as ErlArray;
                    List<AwardData> returnAward = PlayerModel.Inst.ParseAward(award, 2);
                    PopViewManager.Instance.ShowFloatView(content, 0.5f, 0f, false);
                    if (returnAward.Count > 0)
                    {
                        TimerManager.AddTimer(0.9f, delegate
                        {
                            PopViewManager.Instance.ShowFloatView(new List<ItemData>() { returnAward[0].GetItemData }, 0.5f, false);
                        }, true, false);
                    }
                    // As in FinishUpgrade, a resource building now at level 1 starts its output
                    // clock and its full-storage push. The literal 500000 is the push id offset in
                    // this method.
                    if (IsResourceBuilding((BuildingSID)_BuildingSID) && temAreaModel.BuildingItemData.LV == 1)
                    {
                        temAreaModel.BuildingItemData.OutputStartTime = TimeKit.GetSecondTime();
                        int endTime = temAreaModel.BuildingItemData.OutputStartTime + temAreaModel.BuildingItemData.GetNullToFullOutputTime();
                        if (endTime > 0)
                        {
                            string pushContent = Lang.get("MSGQueue_SDKPUSHTip2", new object[] { temAreaModel.BuildingItemData.LV, temAreaModel.BuildingItemData.GetName() });
                            LocalPushModel.Inst.SendLocalPush(PushType.PUSH_RES_BUILD_FULL, pushContent, endTime, 500000 + GetResBuildingPushSID(temAreaModel.BuildingItemData.SID));
                        }
                        Main.Inst.GlobalEvent.DispatchEvent(eName.HideBuildingBuildCircle, new object[0]);
                    }
                }
                else
                {
                    GameAudioManager.Inst.PlayAudioByID(9L, false, null);
                    // With notices on, resources are charged before the queue entry is added. With
                    // notices off, the charge happens after the callback, further down.
                    if (isShowNotice)
                    {
                        BuildingAccountingCenter.DeductUpgradeResourceCost(_BuildingSID, false);
                    }
                    MSGQueueItemData temQueueData = new MSGQueueItemData(MSGQueueType.BuildingUpgrade, _BuildingSID, TimeKit.GetSecondTime(), _UpgradeNeedTime);
                    // The queue title shows the target level, LV+1. For example, a LV 2 building
                    // being upgraded is titled with level 3.
                    temQueueData.DisplayTitle = temModelData.GetName() + Lang.get("Common_Level_4", new object[] { temModelData.LV + 1 }) + "  ";
                    temQueueData.BuildingQueuePosIndex = upgradeIdleQueuePosIndex;
                    MSGQuequeManager.Inst.AddToMSGQueue(temQueueData);
                    if (isShowNotice)
                    {
                        // With notices on, the tip depends on the level before the upgrade: above
                        // 0 gets the upgrade tip, a level 0 resource building gets the build tip
                        // and its build circle is hidden, and any other level 0 building gets the
                        // unlock tip.
                        if (temModelData.LV > 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip10", new object[0]), 0.5f, 0f, false);
                        }
                        else if (IsResourceBuilding((BuildingSID)_BuildingSID))
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip13", new object[0]), 0.5f, 0f, false);
                            Main.Inst.GlobalEvent.DispatchEvent(eName.HideBuildingBuildCircle, new object[0]);
                        }
                        else
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip12", new object[0]), 0.5f, 0f, false);
                        }
                    }
                }
                if (_CallBack != null)
                {
                    _CallBack();
                }
                // On a timed upgrade with notices off, _CallBack runs before the resource charge,
                // so it still sees the resources from before the charge.
                if (!isShowNotice && (_UpgradeType != BuildingOperatorType.DirectlyFinish))
                {
                    BuildingAccountingCenter.DeductUpgradeResourceCost(_BuildingSID, false);
                }
            });
        }

        /// <summary>
        /// The building SID is narrowed to int for the request, and the raw reply array goes
        /// straight to the caller.
        /// </summary>
        public void StartMakeDefence(long _BuildingSID, int num, int type, CallBack<ErlArray> _CallBack = null)
        {
            GameNetBase.getNet<BuildingNet>().MakeDefence((int) _BuildingSID, num, type, _CallBack);
        }

        public void OverMakeDefence(int type, CallBack<ErlArray> _CallBack = null)
        {
            GameNetBase.getNet<BuildingNet>().OverMakeDefence(type, _CallBack);
        }

        /// <summary>
        /// Builds the interactive SID cache if needed, then tries to unlock each cached building.
        /// bInit is true at login and false after an upgrade.
        /// </summary>
        private void UnlockInteractiveBuildingS(bool bInit)
        {
            if (this.sidList == null)
            {
                this.sidList = new List<BuildingSID>();
                long[] sidList = ConfigManager.Instance.GetConfigSidDic<BuildingConfig>();
                for (int i = 0; i < sidList.Length; i++)
                {
                    BuildingConfig buildingConfig = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(sidList[i], null);
                    if (buildingConfig.isMutualBuilding)
                    {
                        BuildingSID buildingSID = (BuildingSID) buildingConfig.id;
                        this.sidList.Add(buildingSID);
                    }
                }
            }
            for (int i = 0; i < this.sidList.Count; i++)
            {
                this.UnlockjInteractiveBuilding(this.sidList[i], bInit);
            }
        }

        /// <summary>
        /// Only a placed building that can unlock and is at level 0 or below is raised, and it goes
        /// directly to level 1 with no server request. UpdateFlourish runs only outside initial
        /// loading.
        /// </summary>
        private void UnlockjInteractiveBuilding(BuildingSID _BuildingSID, bool bInit)
        {
            BuildingItemData temModelData = this.GetMatchBuildingModel(_BuildingSID);
            if (((temModelData != null) && temModelData.IsCanUnlock()) && (temModelData.LV <= 0))
            {
                temModelData.LV = 1;
                if (!bInit)
                {
                    temModelData.UpdateFlourish();
                }
            }
        }

        /// <summary>
        /// Fills the same cache in the same way as UnlockInteractiveBuildingS, so the result does
        /// not depend on which method runs first.
        /// </summary>
        public bool IsInteractiveBuilding(BuildingSID _BuildingEnum)
        {
            if (this.sidList == null)
            {
                this.sidList = new List<BuildingSID>();
                long[] sidList = ConfigManager.Instance.GetConfigSidDic<BuildingConfig>();
                for (int i = 0; i < sidList.Length; i++)
                {
                    BuildingConfig buildingConfig = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(sidList[i], null);
                    if (buildingConfig.isMutualBuilding)
                    {
                        BuildingSID buildingSID = (BuildingSID) buildingConfig.id;
                        this.sidList.Add(buildingSID);
                    }
                }
            }
            if (this.sidList.Contains(_BuildingEnum))
            {
                return true;
            }
            return false;
        }

        private int GetIdleBuildingQueuePos()
        {
            //基础建造升级（动态扣除被占用的队列）
            int basecount = VIPModel.Inst.GetCurrentBaseConfig().BuildingQueue;
            // Upgrade and dismantle entries share the same numbered slots, so both queue types are
            // read together.
            List<MSGQueueItemData> templist = MSGQuequeManager.Inst.GetMSGQueueListByType(new List<MSGQueueType>() { MSGQueueType.BuildingUpgrade, MSGQueueType.BuildingDismantle });
            for (int i = 0; i < basecount; i++)
            {
                // FindIndex runs right away inside the loop, so the lambda sees the current i. For
                // example, with 2 base slots and slot 1 taken, this returns 2.
                int findIndxt = templist.FindIndex(p => p.BuildingQueuePosIndex == i + 1);
                if (findIndxt == -1)
                {
                    return i + 1;
                }
            }
            //临时队列
            List<TempQueueInfo> temps = TempQueueManagement.Instance.GetTempQueueInfoByType(QueueTypeEnum.Building);
            for (int i = 0; i < temps.Count; i++)
            {
                // A temporary queue is free when no upgrade or dismantle entry records its QueueID
                // as the slot.
                int findIndxt = templist.FindIndex(p => p.BuildingQueuePosIndex == temps[i].QueueID);
                if (findIndxt == -1)
                {
                    return temps[i].QueueID;
                }
            }
            // 0 means no free slot exists. StartUpgradeOrDirectlyFinish and
            // StartDismantleOrDirectlyFinish send that value to the server as given.
            return 0;
        }
    }
}
