/*
 * Runs the data load that follows login as a chain of callbacks. InitData registers a listener for
 * formation-queue changes and a first set of listeners, then requests user info; from there each
 * step starts only from the previous reply: extra info, after-extra info, the mall shop, the VIP
 * shop, and then the sociaty city when the player has a sociaty. OnAllComplete ends the chain by
 * registering the remaining server push listeners, then invokes the callback stored by InitData,
 * and after that initialises tasks and functions.
 */
using HonorCore.Misc;
using HonorCore.Net;

namespace GameLib
{
    public class PlayerNetController
    {
        public void InitData(CallBack callBack)
        {
            this.callBack = callBack;
            // arr[0] is the queue type, arr[1] the queue sid and arr[2] the army data; other queue
            // types, sids with no queue entry and other players' armies are ignored.
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, (object[] arr) =>
            {
                MSGQueueType type = (MSGQueueType)arr[0];
                if (type != MSGQueueType.Formation)
                {
                    return;
                }
                long sid = (long)arr[1];
                MSGQueueItemData MSGData = MSGQuequeManager.Inst.GetMSGQueue(sid, MSGQueueType.Formation);
                if (MSGData == null)
                {
                    return;
                }
                MapArmyData mapArmyData = arr[2] as MapArmyData;
                if (mapArmyData.userUid != PlayerModel.Inst.Uid)
                {
                    return;
                }
                // A patrolling army still in the queue triggers an explore-event request, whose
                // reply writes the award count into the queued item's army data; any other case
                // removes the CityPatrolEventRefresh entry for that sid.
                if (mapArmyData.State == FormationState.Patrol && MSGQuequeManager.Inst.IsInMSGQueue(sid, type, arr[2]))
                {
                    GameNetBase.getNet<MapNet>().MapExploreEventHappen(mapArmyData.endPosInfo, mapArmyData.armySid, delegate (object num)
                    {
                        (MSGData.Arg as MapArmyData).ExploreAwardCount = (int)num;
                    });
                    return;
                }
                MSGQuequeManager.Inst.RemoveFromMSGQueue(sid, MSGQueueType.CityPatrolEventRefresh);
            });
            LocalPushModel.Inst.Initialization();
            GameNetBase.getNet<UserInfoNet>().BuildingTempQueueAddoListen();

            // The chain starts here; GetUserExtraInfo runs only after the user info reply comes
            // back.
            GameNetBase.getNet<UserInfoNet>().GetUserInfo(new CallBack(this.GetUserExtraInfo));
            GameNetBase.getNet<FightNet>().AddDebugFightListen();
            GameNetBase.getNet<UserInfoNet>().SystemInfoListen();
            GameNetBase.getNet<UserInfoNet>().NewSystemInfoListen();
            GameNetBase.getNet<GameStoryNet>().GetProgress();
        }

        private void GetUserExtraInfo()
        {
            GameNetBase.getNet<UserInfoNet>().GetUserExtraInfo(new CallBack(this.GetUserAfterExtraInfo));
        }

        private void GetUserAfterExtraInfo()
        {
            GameNetBase.getNet<UserInfoNet>().GetUserAfterExtraInfo(new CallBack(() =>
            {
                // GetStore carries the chain on, while the dark-soul rank request runs alongside
                // it and nothing waits for it.
                this.GetStore();
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    ActivityModel.Inst.GetDarkSoulAttackRankData(SociatySystemModel.Inst.GetMySociatyUid(), null);
                }
            }));
        }

        private void GetStore()
        {
            // The VIP shop is requested only after the mall reply, and GetSociatyCity only after
            // the VIP reply; the shop data themselves are not used here.
            ShopModel.Instance.OnGetShopInfoFromServer(Def.ShopType.Mall, delegate (ShopData mallShop)
            {
                ShopModel.Instance.OnGetShopInfoFromServer(Def.ShopType.VIP, delegate (ShopData vipShop)
                {
                    this.GetSociatyCity();
                });
            });
        }

        private void GetSociatyCity()
        {
            // Without a sociaty OnAllComplete runs at once, so the chain reaches its end on both
            // paths.
            if (SociatySystemModel.Inst.HasSociaty())
            {
                GameNetBase.getNet<SociatySystemNet>().GetCity(new CallBack(this.OnAllComplete));
                return;
            }
            this.OnAllComplete();
        }

        private void OnAllComplete()
        {
            GameNetBase.getNet<UserInfoNet>().UserRechargeListen();
            GameNetBase.getNet<UserInfoNet>().UserFirstRechargeStateUpdateListen();
            GameNetBase.getNet<MailNet>().RegisterMailBroadcast();
            GameNetBase.getNet<BattleReportNet>().RegisterBattleReportBroadcast();
            GameNetBase.getNet<FormationNet>().GarrisonAddFriendArmyListen();
            GameNetBase.getNet<FormationNet>().GarrisonRemoveFriendArmyListen();
            GameNetBase.getNet<FormationNet>().GarrisonDownArmyListen();
            GameNetBase.getNet<FormationNet>().GarrisonAutoAddSoilder();
            GameNetBase.getNet<FormationNet>().GarrisonChange();
            GameNetBase.getNet<SociatySystemNet>().RegistSociatyBroadcast();
            GameNetBase.getNet<ChatNet>().ChatInfoListner();
            GameNetBase.getNet<ChatNet>().ChatLimitListner();
            GameNetBase.getNet<MapNet>().AddMapArmyStateListen();
            GameNetBase.getNet<MapNet>().AddOtherMapArmyStateListen();
            GameNetBase.getNet<MapNet>().MapArmyFightResultListen(null);
            GameNetBase.getNet<MapDragonHoleNet>().MagicDragonHoleAward(null);
            GameNetBase.getNet<MapNet>().MapArmyGoBackListen(null);
            GameNetBase.getNet<MapNet>().MapChangeListen();
            GameNetBase.getNet<ShopNet>().OnShopChange();
            GameNetBase.getNet<MapNet>().MineCityPointChangeListen();
            GameNetBase.getNet<MapTownNet>().MapCityChangeListen();
            GameNetBase.getNet<MapTownNet>().MapCityStateChangeListen();
            GameNetBase.getNet<MapTownNet>().MapCityExpChangeListen();
            GameNetBase.getNet<UserInfoNet>().BroadcastListen();
            GameNetBase.getNet<UserInfoNet>().HornInfoListen();
            GameNetBase.getNet<UserInfoNet>().GmKeyListen();
            GameNetBase.getNet<UserInfoNet>().FeatsChangeListen();
            GameNetBase.getNet<UserInfoNet>().OfficialChangeListen();
            GameNetBase.getNet<FirstWeekNet>().TaskChangeForServer();
            GameNetBase.getNet<MapNet>().MapCityBePlunderListener();
            GameNetBase.getNet<MapNet>().MapCityGetAwardListener();
            GameNetBase.getNet<ActivityNet>().RegistActivityBroadcast();
            GameNetBase.getNet<LimitTimeHelpGiftNet>().RegistActivityBroadcast();
            GameNetBase.getNet<MapBuildingNet>().RegistMapBuildingBroadcast();
            GameNetBase.getNet<SociatySystemNet>().ListeningSociatyNameChange();
            GameNetBase.getNet<BagNet>().UpdateBag();
            GameNetBase.getNet<TeamNet>().RegisterPush();
            GameNetBase.getNet<FormationNet>().FormationRegisterPush();
            GameNetBase.getNet<BuildingNet>().RegisterPush();
            // The caller's callback runs after all listeners are registered but before the task
            // model starts and the refresh event goes out.
            this.callBack();
            TaskSystemModel.Inst.Init();
            HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel, new object[0]);
            GameNetBase.getNet<FirstWeekNet>().GetInfo(null);
            FunctionModel.Instance.InitData();
        }

        /// <summary>
        /// Set by InitData and invoked when the chain reaches OnAllComplete.
        /// </summary>
        private CallBack callBack;
    }
}
