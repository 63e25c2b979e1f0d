/*
 * Sends role-related requests to the game server as Erlang-term key/value messages and turns the
 * replies into state on many singleton models. Login data arrives in three batches: get_user,
 * get_extra_user and get_data. Each reply is a list of [key, value] pairs. The pairs are indexed
 * into a dictionary and then walked in the fixed order of userInfoKeyList, so handlers run in list
 * order rather than reply order. Most requests store the caller's callback in a field before
 * calling Access, and the matching handler reads it back; a second call of the same kind before
 * the reply replaces the first callback. The Listen methods register server-push handlers with
 * GlobalNet, and the reconnect path chains the three batch requests before raising a reconnect
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 用户信息网络
    /// </summary>
    public class UserInfoNet : GameNetBase
    {
        /// <summary>
        /// Callback for the get_user batch. OnGetUserInfoCallBack invokes it after parsing and then
        /// clears it, so it fires at most once per request.
        /// </summary>
        private CallBack mUserInfoCallback;
        /// <summary>
        /// Callback for the get_extra_user batch. It is invoked and cleared at the end of
        /// OnGetUserExtraInfoCallBack on every successful reply, even one whose msg is not an
        /// array.
        /// </summary>
        private CallBack mExtraInfoCallback;
        /// <summary>
        /// Callback for the get_data batch. GetUserAfterExtraInfoCallBack invokes and clears it
        /// only when the reply carries a msg array; on any other successful reply it stays set
        /// until the next request overwrites it.
        /// </summary>
        private CallBack mAfterExtraInfoCallback;
        /// <summary>
        /// The salary handlers call this with false only for the two recognised error strings, and
        /// with true after the award data has been parsed. It is never cleared after use.
        /// </summary>
        private CallBack<bool> mSalaryCallBack;
        private CallBack<bool> mCallBack4;
        private CallBack<bool> mCallBack5;
        private CallBack<bool> mUpdateNickNameCallBack;
        private CallBack mIconListCallBack;
        private CallBack mUpdateIconCallBack;
        private CallBack mUnlockIconCallBack;
        /// <summary>
        /// Filled by both SendGetOtherUserInfo overloads and never cleared, so the most recently
        /// supplied callback receives whichever reply is handled next.
        /// </summary>
        private CallBack<ErlArray> mOtherUserInfoCallBack;
        /// <summary>
        /// Receives the integer parsed from the purchase reply in OnReceivePurchaseBack.
        /// </summary>
        private CallBack<int> mCallBack10;
        private CallBack<ErlArray> mCallBack12;
        /// <summary>
        /// Invoked by OnGetUserLVAwardBoxCallBack without a null check, so GetUserLVAwardBox needs
        /// a non-null callback.
        /// </summary>
        private CallBack<ErlArray> mLvAwardBoxCallback;
        /// <summary>
        /// Invoked by OnGetUserLVUpAwardCallBack without a null check, so GetUserLVUpAward needs a
        /// non-null callback.
        /// </summary>
        private CallBack<ErlArray> mLvUpAwardCallback;
        private CallBack mReGetUserInfoCallBack;
        /// <summary>
        /// Dispatch order shared by all three batch parsers. A reply key is handled only if it
        /// appears here, and its position decides when its model is fed. For example, "role" comes
        /// before "restore" and "castle", so the player record is initialised before stamina and
        /// city data are read.
        /// </summary>
        private readonly List<string> userInfoKeyList;
        /// <summary>
        /// Guards GetUserResInfoWithGM. It is set after the get_token request is queued and cleared
        /// when the reply arrives, so at most one such request is outstanding.
        /// </summary>
        private bool isSend;

        public UserInfoNet()
        {
            // Built once per instance and never changed afterwards. A key that both batch parsers
            // recognise, such as "storage" or "corps", is handled in each batch by that batch's
            // own switch case.
            userInfoKeyList = new List<string>
            {
                "role",
                "restore",
                "storage",
                "castle",
                "garray",
                "official",
                "buff_active",
                "assault",
                "active_short",
                "push_gift_active",
                "times_set",
                "garrison",
                "chat_url",
                "push_url",
                "cash",
                "new_guide",
                "create_time",
                "setting",
                "online_award",
                "card_sid_num",
                "red_point",
                "map_info",
                "corps",
                "achieve",
                "town_cbt_times",
                "town_achieve_giveup_num",
                "func_not_open",
                "card_fetter",
                "monarch",
                "skin",
                "duplicate",
                "duplicate_star",
                "ld",
                "fete",
                "chat",
                "time",
                "funds",
                "month_state",
                "town_er",
                "pve_info",
                "change_country",
                "cycle_num",
                "dragon",
                "exp_pool",
                "spy",
                "unlock_pos",
                "last_award",
                "user_num",
                "card_hall",
                "dragon_crystal",
                "cave",
                "garray_pve",
                "concentrate",
                "cave_team",
                "guide",
                "box_achieve"
            };
        }

        //查询物品供测试
        public void OnTestAward(string id, int type, CallBack<object> callBack)
        {
            // Posts building_sid and type and hands the reply's msg to the callback. The receive
            // state is not checked, so the callback runs on failure replies too.
            ErlKVMessage message = new ErlKVMessage("/game/building_port/up");
            message.AddValue("building_sid", new ErlString(id));
            message.AddValue("type", new ErlInt(type));
            Access(message, (conn, backMsg, state) =>
            {
                ErlKVMessage result = backMsg as ErlKVMessage;
                // The "as" cast gives null when msg is not an array, and that null is what the
                // callback receives.
                ErlArray arry = result.GetValue("msg") as ErlArray;
                if (callBack != null)
                    callBack.Invoke(arry);
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 获得用户等级升级奖励
        /// </summary>
        /// <param name="_CallBack"></param>
        public void GetUserLVUpAward(CallBack<ErlArray> _CallBack)
        {
            // The reply is handled by OnGetUserLVUpAwardCallBack. It feeds the award part to
            // PlayerModel and passes the other part to the callback.
            ErlKVMessage message = new ErlKVMessage("/game/role/get_level_award");
            mLvUpAwardCallback = _CallBack;
            Access(message, OnGetUserLVUpAwardCallBack, NetDef.SendType.Queue);
        }

        private void OnGetUserLVUpAwardCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            // A failed reply is dropped silently, and the stored callback is not invoked.
            if (_ReceiveState != NetDef.ReceiveFunState.Succeed) return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null && message.GetValue("msg") is ErlArray)
            {
                // The msg array is positional: [0] is passed to the caller and [1] is the award
                // list parsed into PlayerModel. Parsing happens first, so the callback sees the
                // updated player state.
                ErlArray msgArrary = message.GetValue("msg") as ErlArray;
                PlayerModel.Inst.ParseAward(msgArrary.Value[1] as ErlArray);

                ErlArray tempArray = msgArrary.Value[0] as ErlArray;
                mLvUpAwardCallback(tempArray);
            }
        }

        //请求领取用户宝箱奖励
        public void GetUserLVAwardBox(int id, CallBack<ErlArray> _CallBack)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/box_award");
            mLvAwardBoxCallback = _CallBack;
            // The box index is sent as an integer under the key "index".
            message.AddValue("index", new ErlInt(id));
            Access(message, OnGetUserLVAwardBoxCallBack, NetDef.SendType.Queue);
        }
        /// <summary>
        /// 请求领取用户宝箱奖励
        /// </summary>
        /// <param name="_Connect"></param>
        /// <param name="_ReturnMessage"></param>
        /// <param name="_ReceiveState"></param>
        private void OnGetUserLVAwardBoxCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            // On failure nothing is reported to the caller.
            if (_ReceiveState != NetDef.ReceiveFunState.Succeed) return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null && message.GetValue("msg") is ErlArray)
            {
                ErlArray msgArrary = message.GetValue("msg") as ErlArray;
                // The whole msg array is forwarded unparsed; interpreting it is left to the
                // caller.
                mLvAwardBoxCallback(msgArrary);
            }
        }

        /// <summary>
        /// 设置掌门捷报远程推送参数
        /// </summary>
        /// <param name="_RemotePushValue"></param>
        public void SendRemotePushSetting(int _RemotePushValue)
        {
            ErlKVMessage tempMessage = new ErlKVMessage("/game/drama/setting");

            // The request always sends a set_key of 1, paired with the caller's value as
            // set_value.
            tempMessage.AddValue("set_key", new ErlInt(1));
            tempMessage.AddValue("set_value", new ErlInt(_RemotePushValue));

            Access(tempMessage, OnSendRemotePushSettingCallBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// Empty handler: the result of the push-setting request is ignored, so neither success nor
        /// failure is reported.
        /// </summary>
        private void OnSendRemotePushSettingCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
        }

        /// <summary>
        /// 发送自己的Data
        /// </summary>
        /// <param name="_Data"></param>
        public void SendSelfData(int _Data, CallBack<object[]> callBack = null)
        {
            ErlKVMessage tempMessage = new ErlKVMessage("/game/drama/set_data");

            // Sends the single integer under "data". The optional callback is invoked with null,
            // and only on a successful reply.
            tempMessage.AddValue("data", new ErlInt(_Data));

            Access(tempMessage, (_Connect, _ReturnMessage, _ReceiveState) =>
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed) return;

                if (callBack != null)
                    callBack(null);

            }, NetDef.SendType.Queue);
        }

        //请求多个数据---------------------------------
        public void GetUserInfo(CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/get_user");
            mUserInfoCallback = callback;
            // Sent with SendType.NORMAL rather than Queue, like SendReGetUserInfo; every other
            // request in this class uses Queue.
            Access(message, OnGetUserInfoCallBack, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// The order matters. The map model is reset before parsing because the "castle" case
        /// writes the player's city position into it. The stored callback then runs and is cleared.
        /// Only after that is OnPlayerInfoInitOver dispatched, so listeners see fully parsed state.
        /// </summary>
        private void OnGetUserInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // On failure the callback stays stored and OnPlayerInfoInitOver is not raised.
            if (state != NetDef.ReceiveFunState.Succeed) return;

            ErlKVMessage message = obj as ErlKVMessage;
            // Reset only on this first-login path. ReGetUserInfoBack calls ReadUserInfoData
            // without it.
            MapModel.Instance.Init();
            ReadUserInfoData(message);

            //更新繁荣度收:改为延迟1秒后更新繁荣度，为了解决安卓启动闪退问题
            TimerManager.AddTimer(1.0f, PlayerModel.Inst.UpdateFlourishPoint, false, true);

            if (mUserInfoCallback != null)
            {
                mUserInfoCallback();
            }
            // Cleared after the call, so a later reply routed here cannot run the same callback
            // again.
            mUserInfoCallback = null;
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnPlayerInfoInitOver);
        }

        /// <summary>
        /// 解析用户的主要信息
        /// </summary>
        /// <param name="message"></param>
        private void ReadUserInfoData(ErlKVMessage message)
        {
            // Shared by the login and reconnect paths. A null message or a non-array msg logs an
            // error and returns before any model is touched, and the final
            // flourish/function/attribute initialisation is then skipped as well.
            if (message == null)
            {
                Log.Error("GetUserInfoData message is null");
                return;
            }

            //解析
            ErlArray array = message.GetValue("msg") as ErlArray;
            if (array == null)
            {
                Log.Error("GetUserInfoData msg is null");
                return;
            }
            string key = "";
            ErlArray dertailArray = null;
            // Every entry of msg must be a two-element array of [key, value] with a unique key.
            // Dictionary.Add throws on a repeated key, and a non-array entry gives a null
            // dertailArray.
            Dictionary<string, ErlType> tempDic = new Dictionary<string, ErlType>();
            for (int i = 0; i < array.Value.Length; i++)
            {
                dertailArray = array.Value[i] as ErlArray;
                key = dertailArray.Value[0].GetValueString();
                tempDic.Add(key, dertailArray.Value[1]);
            }

            // Walks the fixed key list, not the reply. Reply keys missing from userInfoKeyList are
            // ignored; listed keys missing from the reply are skipped.
            for (int i = 0; i < userInfoKeyList.Count; i++)
            {
                key = userInfoKeyList[i];
                if (tempDic.ContainsKey(key))
                {
                    // For scalar values such as "chat_url" this cast gives null. Those cases read
                    // tempDic[key] directly instead.
                    dertailArray = tempDic[key] as ErlArray;
                    switch (key)
                    {
                        // Accepted with no action, which keeps this key out of the default warning
                        // branch.
                        case "unlock_pos":
                            break;
                        case "role":
                            PlayerModel.Inst.InitUserInfo(dertailArray);
                            break;
                        case "restore":
                            UserInfoNet.HanlderPvpSomeInfo(dertailArray);
                            break;
                        case "storage":
                            // This batch's storage value carries three positional bags: equipment,
                            // goods and card. The extra-info batch's storage carries part and
                            // material instead.
                            int index = 0;
                            ErlArray arry = dertailArray.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.equipment, arry);

                            arry = dertailArray.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.goods, arry);

                            arry = dertailArray.Value[index++] as ErlArray;
                            BagManager.Inst.ReadBagInfo(ItemBagType.card, arry);
                            break;
                        case "castle":
                            // The castle value is positional. [0] holds buildings, position,
                            // protection and colour data; [1] is the message queue; [2] holds
                            // per-building configs; [3] holds timers and counters; [4] holds
                            // resource buildings; [5] holds temporary queues; [6] is an optional
                            // dispatch list.
                            ErlArray castleArray = dertailArray.Value[0] as ErlArray;
                            BuildingManager.Inst.ReadBuldingInfo(castleArray.Value[0] as ErlArray);
                            // While IsNoOffline is set, the server position is not applied. The
                            // flag is reset right after, so only one parse skips the move. The
                            // backup always stores the packed form of the current city position.
                            if (!MapModel.Instance.IsNoOffline)
                            {
                                UnityEngine.Vector2 pos = MapUtils.StrToUV(castleArray.Value[1].GetValueString());
                                MapModel.Instance.ChangeMyCityMapPos((int)pos.x, (int)pos.y);
                            }
                            MapModel.Instance.IsNoOffline = false;
                            MapModel.Instance.DummyMap_Backup = MapUtils.UVToInt((int)MapModel.Instance.myCityMapPos.x, (int)MapModel.Instance.myCityMapPos.y);

                            ErlArray defend_change_arry = castleArray.Value[3] as ErlArray;
                            PlayerModel.Inst.InitProtectState(defend_change_arry);

                            // The colour string is only used when the colour array has at least
                            // four entries. A value of "0" is passed on as null; any other value,
                            // for example "5", is passed through unchanged.
                            string tempColor = castleArray.Value[4].GetValueString();

                            ErlArray tempClor = castleArray.Value[5] as ErlArray;
                            if (tempClor != null && tempClor.Value.Length > 3)
                            {
                                string occPublic = tempClor.Value[0].GetValueString();
                                string occPublicModify = tempClor.Value[1].GetValueString();
                                string colorPublic = tempClor.Value[2].GetValueString();
                                string colorPublicModify = tempClor.Value[3].GetValueString();

                                if (tempColor == "0")
                                {
                                    tempColor = null;
                                }

                                //对繁荣度名城进行涂色判定
                                PlayerPrefsManager.Instance.SetCityExlieInfo(tempColor, occPublic, occPublicModify, colorPublic, colorPublicModify);
                            }

                            castleArray = dertailArray.Value[2] as ErlArray;
                            ErlArray marConfig = null;
                            // Empty config entries are skipped. Only the entry whose id equals
                            // BuildingSID.CaveFightingForce initialises TechnologyModel, and both
                            // sides are compared as int.
                            for (int j = 0; j < castleArray.Value.Length; j++)
                            {
                                marConfig = (ErlArray)castleArray.Value[j];
                                if (marConfig.Value.Length == 0)
                                    continue;
                                string marId = marConfig.Value[0].GetValueString();
                                long longId = StringUtils.Str2Long(marId);
                                if ((int)BuildingSID.CaveFightingForce == (int)longId)
                                {
                                    //军机处
                                    TechnologyModel.Instance.Init(marConfig.Value[1] as ErlArray);
                                }
                            }
                            // Run after the config scan, so TechnologyModel may already be
                            // initialised when these models start.
                            BarracksModel.Inst.Init();
                            InvalidesModel.Inst.Init();

                            castleArray = dertailArray.Value[1] as ErlArray;
                            // The queue data is read before MSGQuequeManager.Init and the two
                            // InitQueue calls, which rely on it being loaded.
                            MSGQuequeManager.Inst.ReadMSGQueueInfo(castleArray);
                            MSGQuequeManager.Inst.Init();
                            TechnologyModel.Instance.InitQueue();
                            CityDefenceModel.Instance.InitQueue();

                            // This reassignment takes dertailArray[3], not castleArray[3] used
                            // above for protection. Its fields are: [0] tech add time, [1] city
                            // defence time, [2] training add time, [3]–[6] war hall counts, and an
                            // optional [7] for city defence.
                            castleArray = dertailArray.Value[3] as ErlArray;
                            int techAddTime = StringUtils.ToInt(castleArray.Value[0].GetValueString());
                            int cityDefTime = StringUtils.Str2Int(castleArray.Value[1].GetValueString());
                            // The Invalides, DrillGround and WarHall models must already exist in
                            // BuildingManager, because their results are used without null checks.
                            // Building info was loaded just above from castle [0][0].
                            InvalidesData invalidesData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides) as InvalidesData;
                            invalidesData.InitData(cityDefTime);

                            int trainAddTime = StringUtils.Str2Int(castleArray.Value[2].GetValueString());
                            DrillGroundData drillGroungData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.DrillGround) as DrillGroundData;
                            drillGroungData.InitData(techAddTime, trainAddTime);

                            WarHallData warHallData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WarHall) as WarHallData;
                            warHallData.TransportTotalNum = StringUtils.Str2Int(castleArray.Value[3].GetValueString());
                            warHallData.SolderDepostiNum = StringUtils.Str2Int(castleArray.Value[4].GetValueString());
                            warHallData.CurRecieveNum = StringUtils.Str2Int(castleArray.Value[5].GetValueString());
                            warHallData.CurTransportNum = StringUtils.Str2Int(castleArray.Value[6].GetValueString());
                            // City defence data is optional and is read only when the array has an
                            // eighth element.
                            if (castleArray.Value.Length > 7)
                            {
                                ErlArray castleTempArray = castleArray.Value[7] as ErlArray;
                                CityDefenceModel.Instance.Init(castleTempArray);
                            }

                            castleArray = dertailArray.Value[4] as ErlArray;
                            BuildingManager.Inst.ReadResouceBuildingInfo(castleArray);
                            // Non-array entries are skipped. Each array entry becomes a
                            // TempQueueInfo and is stored under its own queue type.
                            castleArray = dertailArray.Value[5] as ErlArray;
                            if (castleArray != null)
                            {
                                foreach (var temp in castleArray.Value)
                                {
                                    if (temp is ErlArray)
                                    {
                                        TempQueueInfo tempInfo = new TempQueueInfo(temp as ErlArray);
                                        TempQueueManagement.Instance.SetTempQueueInfo(tempInfo.QueueType, tempInfo);
                                    }
                                }
                            }

                            // The dispatch list is optional. Each entry is [buildingType, value],
                            // and a value of "0" is skipped rather than applied. For example,
                            // ["3","0"] leaves that building's dispatch data untouched.
                            if (dertailArray.Value.Length > 6)
                            {
                                castleArray = dertailArray.Value[6] as ErlArray;
                                for (int castleIndex = 0; castleIndex < castleArray.Value.Length; castleIndex++)
                                {
                                    ErlArray temp = castleArray.Value[castleIndex] as ErlArray;
                                    BuildingType type = (BuildingType)StringUtils.Str2Int(temp.Value[0].GetValueString());
                                    string str = temp.Value[1].GetValueString();
                                    if (!str.Equals("0"))
                                        BuildingDispatchModel.Instance.UpdateBuildingDispatchData(type, str);
                                }
                            }
                            break;
                        case "garray":
                            // Element [0] is cached as the player's maximum fight value, and [1]
                            // is the formation list handed to FormationManager.
                            int tempInt = StringUtils.ToInt(dertailArray.Value[0].GetValueString());
                            Log.Warning("战力" + tempInt.ToString());
                            PlayerModel.Inst.cacheMaxFight = tempInt;
                            ErlArray garrayArray = dertailArray.Value[1] as ErlArray;
                            FormationManager.Instance.InitFormationData(garrayArray);
                            break;
                        case "official":
                            PlayerModel.Inst.InitUserOfficial(dertailArray);
                            break;
                        case "buff_active":
                            BuffModel.Instance.InitData(dertailArray);
                            break;
                        case "assault":
                            List<MapArmyData> mapArmyDataList = MapNet.HandleMapArmyListInfo(dertailArray);
                            MapModel.Instance.UpdataMapArmyDataList(mapArmyDataList);
                            break;
                        case "active_short":
                            // Passes a completion lambda that starts the troop-reward timer once
                            // the activity summary has been processed.
                            ActivityModel.Inst.GetActivityShortInfoFromNet(() => { ActivityModel.Inst.ReawrdTheTroopsTimer(); }, dertailArray, false);
                            break;
                        case "push_gift_active":
                            LimitTimeGiftHelpModel.Instance.InitData(dertailArray);
                            break;
                        case "times_set":
                            HanderSimpleData(dertailArray);
                            break;
                        case "garrison":
                            FormationManager.Instance.InitGarrisonData(dertailArray);
                            break;
                        case "chat_url":
                            // The URL is a scalar, so it is read from tempDic rather than from
                            // dertailArray, which is null here.
                            string url = tempDic["chat_url"].GetValueString();
                            ChatModel.Instance.InitChatAudioServer(url);
                            break;
                        case "push_url":
                            // Skips to the next key unless the value is exactly [host, dest]. Both
                            // are then passed with the player's Uid.
                            if (dertailArray == null || dertailArray.Value == null || dertailArray.Value.Length != 2)
                            {
                                continue;
                            }
                            string host = dertailArray.Value[0].GetValueString();
                            string dest = dertailArray.Value[1].GetValueString();
                            SDKHandler.inst.SendAndroidUdpPush(host, dest, PlayerModel.Inst.Uid);
                            break;
                        case "func_not_open":
                            PlayerModel.Inst.InitGMType(dertailArray);
                            break;
                        case "dragon":
                            GameNetBase.getNet<MagicDragonNet>().ReadMagicDragonData(dertailArray);
                            break;
                        case "spy":
                            // An empty spy value moves on to the next key. Otherwise only the
                            // first element is converted into map army data.
                            if (dertailArray.Value.Length == 0)
                                continue;
                            MapArmyData myArmyData = MapNet.HandleMapArmyInfo(dertailArray.Value[0] as ErlArray);
                            MapModel.Instance.UpdataMapArmyData(myArmyData);
                            break;
                        case "dragon_crystal":
                            // The list is passed to SetCrystalInfo even when the value is missing
                            // or empty. Each entry is a pair of longs, for example ["12","3"]
                            // becomes CrystalInfo(12, 3).
                            List<CrystalInfo> crystalInfoList = new List<CrystalInfo>();
                            if (dertailArray != null && dertailArray.Value.Length > 0)
                            {
                                if (dertailArray != null && dertailArray.Value.Length > 0)
                                {
                                    for (int crystalIndex = 0; crystalIndex < dertailArray.Value.Length; crystalIndex++)
                                    {
                                        ErlArray crystalArray = dertailArray.Value[crystalIndex] as ErlArray;
                                        crystalInfoList.Add(new CrystalInfo(StringUtils.Str2Long(crystalArray.Value[0].GetValueString()), StringUtils.Str2Long(crystalArray.Value[1].GetValueString())));
                                    }
                                }
                            }
                            CrystalManager.Instance.SetCrystalInfo(crystalInfoList);
                            break;
                        case "garray_pve":
                            FormationManager.Instance.InitPveFormaitonData(dertailArray);
                            break;
                        // Reached for listed keys that this batch does not handle. For example, a
                        // "cash" key arriving in the get_user reply would only be logged.
                        default:
                            Log.Warning("未定义的解析:" + key);
                            break;
                    }
                }
            }

            // After all keys are processed, flourish is recalculated. The defence-wall effect
            // timer restarts only while flourish is below its maximum.
            PlayerModel.Inst.UpdateFlourishPoint();
            if (PlayerModel.Inst.FlourishPiont < PlayerModel.Inst.GetCoinMaxCount(ResType.Res_Flourish))
            {
                PlayerModel.Inst.ReStartDefenceWallEffectTimer();
            }
            FunctionModel.Instance.Init();
            AddAttrModel.Instance.Init();
        }

        /// <summary>
        /// 修改是否显示VIP
        /// </summary>
        /// <param name="isShowVip"></param>
        public void ChangeUserShowVIPState(bool isShowVip)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/update_vip_show");
            // Sends 1 or 0. The local IsShowVIP flag changes only after the server reports
            // success, so it never runs ahead of the server.
            message.AddValue("vip_show", new ErlInt(isShowVip ? 1 : 0));
            Access(message, (conn, receiveData, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                PlayerModel.Inst.IsShowVIP = isShowVip;
            }, NetDef.SendType.Queue);
        }

        public void GetUserExtraInfo(CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/get_extra_user");
            mExtraInfoCallback = callback;
            Access(message, OnGetUserExtraInfoCallBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// Handles both GetUserExtraInfo and ReGetUserExtraInfo. It needs the first batch to have
        /// run, because "corps" reads MapTownModel colours.
        /// </summary>
        private void OnGetUserExtraInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed) return;

            ErlKVMessage message = obj as ErlKVMessage;
            // When msg is not an array, parsing is skipped, but fighting sids are still refreshed
            // and the callback still runs.
            if (message != null && message.GetValue("msg") is ErlArray)
            {
                string key = "";
                ErlArray dertailArray = null;
                Dictionary<string, ErlType> tempDic = new Dictionary<string, ErlType>();
                ErlArray array = message.GetValue("msg") as ErlArray;
                for (int i = 0; i < array.Value.Length; i++)
                {
                    dertailArray = (ErlArray)array.Value[i];
                    key = dertailArray.Value[0].GetValueString();
                    tempDic.Add(key, dertailArray.Value[1]);
                }
                for (int i = 0; i < userInfoKeyList.Count; i++)
                {
                    key = userInfoKeyList[i];
                    if (tempDic.ContainsKey(key))
                    {
                        dertailArray = tempDic[key] as ErlArray;
                        switch (key)
                        {
                            // This batch's storage holds only the part bag at [0] and the material
                            // bag at [1].
                            case "storage":
                                ErlArray arry = dertailArray.Value[0] as ErlArray;
                                BagManager.Inst.ReadBagInfo(ItemBagType.part, arry);

                                arry = dertailArray.Value[1] as ErlArray;
                                BagManager.Inst.ReadBagInfo(ItemBagType.material, arry);
                                break;
                            case "cash":
                                RechargeModel.Instance.InitUserCashData(dertailArray);
                                break;
                            case "new_guide":
                                // An empty value or a step that long.TryParse rejects moves on to
                                // the next key, leaving guideStep unchanged.
                                if (dertailArray.Value.Length == 0)
                                {
                                    continue;
                                }
                                long guideStep = 0;
                                if (!long.TryParse(dertailArray.Value[0].GetValueString(), out guideStep))
                                {
                                    continue;
                                }
                                PlayerModel.Inst.guideStep = guideStep;
                                break;
                            case "guide":
                                TriggerGuideModel.Instance.SetTriggerGuideSteps(dertailArray);
                                break;
                            case "create_time":
                                // A scalar value is read directly from tempDic and stored as an
                                // int.
                                string createTimetemp = tempDic[key].GetValueString();
                                PlayerModel.Inst.createTime = StringUtils.Str2Int(createTimetemp);
                                break;
                            case "setting":
                                LocalPushModel.Inst.InitRemotePushSetting(dertailArray);
                                break;
                            case "online_award":
                                // The value is [taskId, dockId], parsed as int and long
                                // respectively.
                                int taskId = StringUtils.Str2Int(dertailArray.Value[0].GetValueString());
                                long dockId = StringUtils.Str2Long(dertailArray.Value[1].GetValueString());
                                TradeDockModel.Inst.Data.InitTradeDockData(taskId, dockId);
                                break;
                            case "corps":
                                // A fresh SociatyData replaces the previous one every time. An
                                // empty value therefore leaves a blank record with no Uid, which
                                // the get_data "corps" case tests through HasSociaty.
                                SociatySystemModel.Inst.MySociatyData = new SociatyData(true);
                                if (dertailArray.Value.Length == 0)
                                {
                                    break;
                                }

                                // The layout is positional: [0] uid, [1] name, [2] NameSX, [3]
                                // quit time, [4] cities, [5] give-ups used today, [6] join-award
                                // state, [7] star cities, [8] award flag.
                                SociatySystemModel.Inst.MySociatyData.Uid = dertailArray.Value[0].GetValueString();
                                SociatySystemModel.Inst.MySociatyData.Name = dertailArray.Value[1].GetValueString();
                                SociatySystemModel.Inst.MySociatyData.NameSX = dertailArray.Value[2].GetValueString();
                                SociatySystemModel.Inst.MySociatyData.QuitTime = StringUtils.Str2Long(dertailArray.Value[3].GetValueString());
                                ErlArray cityInfo = dertailArray.Value[4] as ErlArray;
                                SociatySystemModel.Inst.MySociatyData.InitCityData(cityInfo);
                                // Remaining give-ups are the configured daily count minus the used
                                // count from the reply. For example, 3 allowed and "1" used gives
                                // 2.
                                SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount = SociatySystemModel.Inst.MySociatyData.config.DayGiveUpCityCount - StringUtils.Str2Int(dertailArray.Value[5].GetValueString());

                                // Looked up after Uid is assigned, because the colour is found by
                                // that id.
                                SociatySystemModel.Inst.MySociatyData.m_InfluenceColorId = MapTownModel.Instance.GetOccupyColorBySocitayId(SociatySystemModel.Inst.MySociatyData.Uid);

                                JoinSociatyAwardModel.Inst.InitState((TaskState)StringUtils.Str2Int(dertailArray.Value[6].GetValueString()));
                                ErlArray starInfo = dertailArray.Value[7] as ErlArray;
                                // Both lists are recreated before filling, so data from an earlier
                                // parse does not accumulate.
                                SociatySystemModel.Inst.StarCitySid = new List<long>();
                                SociatySystemModel.Inst.AwardCityList = new List<AwardCityInfo>();

                                if (starInfo != null && starInfo.Value.Length > 0)
                                {
                                    for (int starCityIndex = 0; starCityIndex < starInfo.Value.Length; starCityIndex++)
                                    {
                                        ErlArray tempStarInfo = starInfo.Value[starCityIndex] as ErlArray;
                                        // Each star entry is [sid, starFlag, awardFlag]. For
                                        // example, ["1001","1","0"] adds AwardCityInfo(1001, true,
                                        // true), and because the star flag is "1" it also adds
                                        // 1001 to StarCitySid.
                                        SociatySystemModel.Inst.AwardCityList.Add(new AwardCityInfo(StringUtils.Str2Long(tempStarInfo.Value[0].GetValueString()), tempStarInfo.Value[1].GetValueString() == "1", tempStarInfo.Value[2].GetValueString() == "0"));
                                        if (tempStarInfo.Value[1].GetValueString() == "1")
                                        {
                                            SociatySystemModel.Inst.StarCitySid.Add(StringUtils.Str2Long(tempStarInfo.Value[0].GetValueString()));
                                        }
                                    }
                                }
                                // The award is available when [8] is "0".
                                SociatySystemModel.Inst.IsCanSociatyAward = dertailArray.Value[8].GetValueString() == "0";
                                break;
                            case "red_point":
                                // The red-point layout is: [0] system mail count, [1] battle
                                // report count, [2] and [3] flags, [4] and [5] notice times, [6]
                                // map building list.
                                int serverMailNum = StringUtils.Str2Int(dertailArray.Value[0].GetValueString());
                                int battleReportMailNum = StringUtils.Str2Int(dertailArray.Value[1].GetValueString());
                                bool bRedPoint = StringUtils.Str2Bool(dertailArray.Value[2].GetValueString());
                                bool bSocitayRedPoint = StringUtils.Str2Bool(dertailArray.Value[3].GetValueString());
                                long noticeTime_Private = StringUtils.Str2Int(dertailArray.Value[4].GetValueString());
                                long noticeTime_Public = StringUtils.Str2Int(dertailArray.Value[5].GetValueString());
                                ErlArray mapBuildInfoList = dertailArray.Value[6] as ErlArray;
                                MailModel.Instance.NewSystemMailCount = serverMailNum;
                                MailModel.Instance.NewBattleReportCount = battleReportMailNum;
                                SociatySystemModel.Inst.m_bShowRedPoint = bRedPoint;
                                // The sign-in flag is the inverse of [3]. For example, "true" sets
                                // TodaySigned to false.
                                SignInModel.Instance.TodaySigned = !bSocitayRedPoint;

                                SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Private(noticeTime_Private);
                                SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public(noticeTime_Public);

                                MapBuildingModel.Instance.UpdateFightSids(mapBuildInfoList);
                                break;
                            case "card_hall":
                                HeroPalaceModel.Instance.InitData(dertailArray);
                                break;
                            case "map_info":
                                MapTownModel.Instance.ParseServerData(dertailArray);
                                break;
                            case "achieve":
                                // Server tasks are loaded first. Town tasks are then fetched
                                // through MapTownTaskModel, and its callback, which may run after
                                // this handler returns, appends only tasks whose SID is not
                                // already in TaskList before refreshing everything.
                                TaskSystemModel.Inst.ReadServerTaskData(dertailArray);
                                MapTownTaskModel.Inst.GetAllGettedTownTaskListFromServer((allTownTaskDatas) =>
                                {
                                    for (int k = 0; k < allTownTaskDatas.Count; k++)
                                    {
                                        bool isSave = false;
                                        for (int taskIndex = 0; taskIndex < TaskSystemModel.Inst.TaskList.Count; taskIndex++)
                                        {
                                            //已从服务器获取并保存在本地中
                                            if (allTownTaskDatas[k].SID == TaskSystemModel.Inst.TaskList[taskIndex].SID)
                                            {
                                                isSave = true;
                                                break;
                                            }
                                        }
                                        //任务列表中未添加该任务，则添加
                                        if (!isSave)
                                            TaskSystemModel.Inst.TaskList.Add(allTownTaskDatas[k]);
                                    }

                                    //全部任务数据刷新
                                    TaskSystemModel.Inst.RefreshAllTaskS();
                                });

                                break;
                            case "box_achieve":
                                LvRewardModel.Inst.ReadServerData(dertailArray);
                                break;
                            case "town_cbt_times":
                                // The donation count is a scalar and is read straight from
                                // tempDic.
                                int donateCount = StringUtils.Str2Int(tempDic[key].GetValueString());
                                PlayerModel.Inst.PraseTownDonateForServer(donateCount);
                                break;
                            case "town_achieve_giveup_num":
                                MapTownTaskModel.Inst.HasAandonTaskCount = StringUtils.Str2Int(tempDic[key].GetValueString());
                                break;
                            case "skin":
                                long value = StringUtils.Str2Long(tempDic[key].GetValueString());
                                ResSkinModel.Inst.ParseMineCitySkin(value);
                                break;
                            case "cycle_num":
                                MapTownModel.Instance.ParseTownsCycleNum(dertailArray);
                                break;
                            case "exp_pool":
                                ParseExpPool(dertailArray);
                                break;
                            case "user_num":
                                // The remaining conversions are the configured total minus the
                                // used count. For example, 5 total and "2" used sets ConvertTimes
                                // to 3. A missing array leaves ConvertTimes unchanged.
                                if (dertailArray == null)
                                {
                                    break;
                                }
                                int convertCount = StringUtils.Str2Int(dertailArray.Value[0].GetValueString());
                                TradeDockModel.Inst.Data.ConvertTimes = TradeDockModel.Inst.Data.GetConvertTimes() - convertCount;
                                break;
                            case "cave":
                                MagicDragonHoleModel.Inst.ReadDragonHoleErlData(dertailArray);
                                break;
                            case "concentrate":
                                InitTeam(dertailArray);
                                break;
                            case "cave_team":
                                DragonHoleTeamInfo.GetTeamInfoListByErlArray(dertailArray, TeamTypeEnum.dragonHole);
                                break;
                            default:
                                Log.Warning("未定义的解析:" + key);
                                break;
                        }
                    }
                }
            }
            // Runs after every successful reply to this batch, parsed or not. The callback is
            // cleared afterwards so a later reply cannot rerun it.
            MapBuildingModel.Instance.UpdateFightingSids();
            if (mExtraInfoCallback != null)
            {
                mExtraInfoCallback();
            }
            mExtraInfoCallback = null;
        }

        /// <summary>
        /// A null or empty array is ignored. Otherwise each element is turned into a TeamInfo and
        /// added as one of the player's teams.
        /// </summary>
        private void InitTeam(ErlArray arr)
        {
            if (arr == null || arr.Value.Length < 1)
                return;
            for (int i = 0; i < arr.Value.Length; i++)
            {
                TeamMangement.Instance.AddMyTeam(TeamInfo.GetTeamInfoByErlArray(arr.Value[i] as ErlArray));
            }
        }

        /// <summary>
        /// 用户多余信息，包含背包，地图数据等
        /// </summary>
        /// <param name="callBack"></param>
        public void GetUserAfterExtraInfo(CallBack callBack)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/get_data");
            mAfterExtraInfoCallback = callBack;
            Access(message, GetUserAfterExtraInfoCallBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// Handles both GetUserAfterExtraInfo and ReGetUserAfterExtraInfo. Its "corps" case relies
        /// on the guild record built by the extra-info batch, so that batch must be parsed first.
        /// </summary>
        private void GetUserAfterExtraInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed) return;

            ErlKVMessage message = obj as ErlKVMessage;
            if (message != null && message.GetValue("msg") is ErlArray)
            {
                string key = "";
                ErlArray dertailArray = null;
                Dictionary<string, ErlType> tempDic = new Dictionary<string, ErlType>();
                ErlArray array = message.GetValue("msg") as ErlArray;
                for (int i = 0; i < array.Value.Length; i++)
                {
                    dertailArray = (ErlArray)array.Value[i];
                    key = dertailArray.Value[0].GetValueString();
                    tempDic.Add(key, dertailArray.Value[1]);
                }
                for (int i = 0; i < userInfoKeyList.Count; i++)
                {
                    key = userInfoKeyList[i];
                    if (tempDic.ContainsKey(key))
                    {
                        dertailArray = tempDic[key] as ErlArray;
                        switch (key)
                        {
                            case "duplicate":
                                LevelModel.Instance.GetInfoFromServer(dertailArray);
                                break;
                            case "duplicate_star":
                                LevelModel.Instance.PraseStarAwardInfo(dertailArray);
                                break;
                            case "ld":
                                LotteryModel.Instance.OnReceiveLotteryInfo(dertailArray);
                                break;
                            case "fete":
                                WorshipModel.Instance.UpdateInfo(dertailArray);
                                break;
                            case "chat":
                                ChatModel.Instance.Init();
                                ChatModel.Instance.OnReceiveAllChatInfo(dertailArray);
                                break;
                            case "time":
                                // Element [1] is parsed with Int32.Parse, which throws on
                                // non-numeric text. The server start time is set before the
                                // day-boundary, season and day/night setup that follow.
                                CommonModel.Inst.ServerStartTime = Int32.Parse(dertailArray.Value[1].GetValueString());
                                CommonModel.Inst.InitAcrossDayEvent();
                                CommonModel.Inst.InitAcrossDayLocalPush();
                                SeasonModel.Instance.Init();
                                DayAndNightModel.Inst.CalcIsNight();
                                break;
                            case "funds":
                                // The list is cleared before parsing, so reparsing on reconnect
                                // replaces entries instead of appending duplicates.
                                GrowUpFundsModel.Instance.GrowUpFundDataList.Clear();
                                GrowUpFundsModel.Instance.ParseData(dertailArray);
                                break;
                            case "corps":
                                {
                                    // Skipped when the extra-info batch found no guild. The layout
                                    // is: [0] base, [1] members, [2] support, [3] alliance, [4]
                                    // team, and an optional [5] for activity.
                                    if (!SociatySystemModel.Inst.HasSociaty())
                                        break;

                                    var baseArray = dertailArray.Value[0] as ErlArray;
                                    var memArray = dertailArray.Value[1] as ErlArray;
                                    var supArray = dertailArray.Value[2] as ErlArray;
                                    var allyArray = dertailArray.Value[3] as ErlArray;
                                    var teamArray = dertailArray.Value[4] as ErlArray;
                                    // Members are rebuilt and then sorted by Position ascending,
                                    // then online, level and contribution descending. For example,
                                    // two members with equal Position are ordered online first,
                                    // then by higher level.
                                    SociatySystemModel.Inst.MySociatyData.MemberList.Clear();

                                    for (int j = 0; j < memArray.Value.Length; j++)
                                    {
                                        SociatyMemberData memData = new SociatyMemberData();
                                        memData.ParseData(memArray.Value[j] as ErlArray);
                                        SociatySystemModel.Inst.MySociatyData.MemberList.Add(memData);
                                    }
                                    //解析军团基础信息
                                    SociatySystemModel.Inst.MySociatyData.ParseBaseData(baseArray);
                                    // 社团成员列表排序，排序规则{社团职位，是否在线，等级，贡献值}
                                    SociatySystemModel.Inst.MySociatyData.MemberList = SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Position)
                                                                                                                            .ThenByDescending(v => v.onLine)
                                                                                                                            .ThenByDescending(v => v.Level)
                                                                                                                            .ThenByDescending(v => v.Contribution)
                                                                                                                            .ToList();
                                    //解析支援信息
                                    SociatySupportModel.Inst.InitServerData(supArray);
                                    //解析盟约信息
                                    SociatyAllyModel.Instance.InitAllyData(allyArray);
                                    // Alliance element [2] holds invitations, which are loaded
                                    // only when it is non-empty.
                                    ErlArray yqarr = allyArray.Value[2] as ErlArray;
                                    if (yqarr.Value.Length != 0)
                                    {
                                        SociatyAllyModel.Instance.InitInviteList(yqarr);
                                    }
                                    //解析军团聊天信息
                                    SociatySystemModel.Inst.MySociatyData.ParseSociatyTeamData(teamArray);
                                    if (dertailArray.Value.Length > 5)
                                        SociatySystemModel.Inst.InitScociatyActivity(dertailArray.Value[5] as ErlArray);
                                    break;
                                }
                            case "month_state":
                                RechargeModel.Instance.OnReceiveGetMonthCardState(dertailArray);
                                break;
                            case "town_er":
                                MapTownModel.Instance.GetInitServerEventRed(dertailArray);
                                break;
                            case "pve_info":
                                // The list is cleared and refilled with one int per element. An
                                // empty array leaves it empty.
                                ActivityModel.Inst.RewardTheTroopsList.Clear();
                                for (int tempIndex = 0; tempIndex < dertailArray.Value.Length; tempIndex++)
                                {
                                    ActivityModel.Inst.RewardTheTroopsList.Add(StringUtils.Str2Int(dertailArray.Value[tempIndex].GetValueString()));
                                }
                                break;
                            default:
                                Log.Warning("未定义的解析:" + key);
                                break;
                        }
                    }
                }
                if (mAfterExtraInfoCallback != null)
                {
                    mAfterExtraInfoCallback();
                }
                mAfterExtraInfoCallback = null;
            }
        }

        //多种数据
        public void HanderSimpleData(ErlArray arr)
        {
            // Each entry is [tag, value]. Unknown tags fall through the switch without a warning,
            // unlike the batch parsers.
            for (int i = 0; i < arr.Value.Length; i++)
            {
                ErlArray tempArr = (ErlArray)arr.Value[i];
                string tempKey = tempArr.Value[0].GetValueString();
                switch (tempKey)
                {
                    case "monster":
                        MapModel.Instance.InitKilledMonsterLvList(tempArr.Value[1] as ErlArray);
                        break;
                    case "level_award":
                        int lv = StringUtils.Str2Int(tempArr.Value[1].GetValueString());
                        SpecialWindowModel.Inst.Init(lv);
                        break;
                    case "update_name":
                        PlayerModel.Inst.InitNickNameInfo(tempArr.Value[1] as ErlArray);
                        break;
                    case "res":
                        MapModel.Instance.InitGotResLv(StringUtils.Str2Int(tempArr.Value[1].GetValueString()));
                        break;
                    case "data":
                        SpecialWindowModel.Inst.SetGuideData(StringUtils.Str2Int(tempArr.Value[1].GetValueString()));
                        break;
                    case "day_share":
                        ShareManager.Instance.InitShareInfo(tempArr.Value[1] as ErlArray);
                        break;
                }
            }
        }

        //体力情况:
        public static void HanlderPvpSomeInfo(ErlArray temp, bool needEvent = false)
        {
            // Each entry is [tag, points, lastTime] for "pvp", "pve" or "flourish". The change is
            // the new points minus the old. For example, PvpPoint 10 with server value 7 gives −3,
            // and OnResUpdate is dispatched with −3 only when needEvent is true and the change is
            // non-zero.
            for (int i = 0; i < temp.Value.Length; i++)
            {
                ErlArray tempArr = (ErlArray)temp.Value[i];
                string tempKey = tempArr.Value[0].GetValueString();
                switch (tempKey)
                {
                    case "pvp":
                        int offset = PlayerModel.Inst.PvpPoint;
                        PlayerModel.Inst.PvpLastRTime = StringUtils.Str2Int(tempArr.Value[2].GetValueString());
                        PlayerModel.Inst.PvpPoint = StringUtils.Str2Int(tempArr.Value[1].GetValueString());
                        offset = PlayerModel.Inst.PvpPoint - offset;
                        if (needEvent && offset != 0)
                            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Pvp, offset);
                        break;
                    case "pve":
                        int pveOffset = PlayerModel.Inst.PvePoint;
                        PlayerModel.Inst.PveLastRTime = StringUtils.Str2Int(tempArr.Value[2].GetValueString());
                        PlayerModel.Inst.PvePoint = StringUtils.Str2Int(tempArr.Value[1].GetValueString());
                        pveOffset = PlayerModel.Inst.PvePoint - pveOffset;
                        if (needEvent && pveOffset != 0)
                            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Pve, pveOffset);
                        break;
                    case "flourish":
                        int fOffset = PlayerModel.Inst.FlourishPiont;
                        int flourishPoint = StringUtils.Str2Int(tempArr.Value[1].GetValueString());
                        int flourishLastRTime = StringUtils.Str2Int(tempArr.Value[2].GetValueString());
                        // Flourish goes through InitFlourish, and its change is computed from the
                        // parsed value rather than read back from the model.
                        PlayerModel.Inst.InitFlourish(flourishPoint, flourishLastRTime);
                        fOffset = flourishPoint - fOffset;
                        if (needEvent && fOffset != 0)
                            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Flourish, fOffset);
                        break;
                }
            }
        }

        //发送头像信息
        public void SendGetUserIconList(CallBack back)
        {
            // The reply content is not parsed. Its msg only has to be an array for the callback to
            // run.
            ErlKVMessage message = new ErlKVMessage("/game/role/get_style");
            mIconListCallBack = back;
            Access(message, OnRecieveUserIconListBack, NetDef.SendType.Queue);
        }

        private void OnRecieveUserIconListBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage message = obj as ErlKVMessage;
            if (state != NetDef.ReceiveFunState.Succeed) return;
            if (message != null && message.GetValue("msg") is ErlArray)
            {
                if (mIconListCallBack != null)
                    mIconListCallBack();
            }
        }

        /// <summary>
        /// 发送解锁头像
        /// </summary>
        public void SendUnlockUserIcon(long iconId, CallBack back)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/style_unlock");
            // The icon id is cast to int before sending, so it must fit in 32 bits to reach the
            // server unchanged.
            message.AddValue("style", new ErlInt((int)iconId));
            mUnlockIconCallBack = back;
            Access(message, OnRecieveUnlockUserIconBack, NetDef.SendType.Queue);
        }

        private void OnRecieveUnlockUserIconBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed) return;

            ErlKVMessage message = obj as ErlKVMessage;
            if (message != null)
            {
                if (mUnlockIconCallBack != null)
                    mUnlockIconCallBack();
            }
        }

        /// <summary>
        /// 发送修改玩家昵称
        /// </summary>
        /// <param name="_Name"></param>
        public void SendUpdateUserNickName(string _Name, CallBack<bool> _CallBack)
        {
            ErlKVMessage tempMessage = new ErlKVMessage("/game/role/update_name");
            tempMessage.AddValue("name", new ErlString(_Name));
            // The callback is not cleared. It receives false on any failed receive and true on
            // success with a message.
            mUpdateNickNameCallBack = _CallBack;
            Access(tempMessage, OnReceiveUpdateUserNickNameBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 发送修改玩家昵称返回
        /// </summary>
        /// <param name="c"></param>
        /// <param name="obj"></param>
        /// <param name="state"></param>
        public void OnReceiveUpdateUserNickNameBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                if (mUpdateNickNameCallBack != null)
                    mUpdateNickNameCallBack(false);
                return;
            }
            ErlKVMessage message = obj as ErlKVMessage;
            if (message != null)
            {
                if (mUpdateNickNameCallBack != null)
                    mUpdateNickNameCallBack(true);
            }
        }

        /// <summary>
        /// 发送修改玩家头像请求
        /// </summary>
        /// <param name="id"></param>
        /// <param name="back"></param>
        public void SendUpdateUserIcon(long id, CallBack back)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/update_style");
            // The id is cast to int like the unlock request, and the callback runs only on a
            // successful reply.
            message.AddValue("style", new ErlInt((int)id));
            mUpdateIconCallBack = back;
            Access(message, OnReceiveUpdateUserIconBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 发送修改玩家头像请求返回
        /// </summary>
        /// <param name="c"></param>
        /// <param name="obj"></param>
        /// <param name="state"></param>
        public void OnReceiveUpdateUserIconBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed) return;
            ErlKVMessage message = obj as ErlKVMessage;
            if (message != null)
            {
                if (mUpdateIconCallBack != null)
                    mUpdateIconCallBack();
            }
        }

        /// <summary>
        /// 修改国家
        /// </summary>
        /// <param name="id"></param>
        /// <param name="callback"></param>
        public void SendUpdateUserCountry(long id, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/update_country");
            message.AddValue("country", new ErlInt((int)id));
            // The reply content is ignored, and the callback runs with no data on success only.
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                ErlKVMessage reply = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            }, NetDef.SendType.Queue);
        }

        //达人礼包
        public void GetContinuouDay(CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/vip/get_vip_count");
            Access(message, (conn, obj, state) =>
            {
                // The receive state is not checked. Tips are turned off on the reply before msg is
                // read, and the array is read as [0] resources to refresh and [1] consecutive day
                // count.
                ErlKVMessage reply = obj as ErlKVMessage;
                reply.IsErrorTips = false;
                ErlType backType = reply.GetValue("msg");
                if (backType is ErlArray)
                {
                    ErlArray type = backType as ErlArray;
                    ErlArray resourceArray = type.Value[0] as ErlArray;
                    PlayerModel.Inst.continuouDay = StringUtils.ToInt(type.Value[1].GetValueString());
                    PlayerModel.Inst.isCanShowVIPAddWindow = true;
                    ResourceUtils.RefreshResource(resourceArray);
                    SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.VIPEXPADD, true);
                }
            }, NetDef.SendType.Queue);
        }

        public void UserRechargeListen()
        {
            // Each Listen method registers a GlobalNet handler for one push key. Handlers that
            // receive a non-array payload (or null) skip it.
            GlobalNet.addEvent("cash", (msg) =>
            {
                ErlArray msgArray = msg.GetValue("msg") as ErlArray;
                if (msgArray != null)
                {
                    PlayerModel.Inst.ParsePushRecharge(msgArray);
                }
            }, false);
        }

        /// <summary>
        /// 用户首次充值状态更新监听
        /// </summary>
        public void UserFirstRechargeStateUpdateListen()
        {
            GlobalNet.addEvent("first_cash_state", (msg) =>
            {
                // A direct cast is used here, so a non-array payload throws instead of being
                // skipped. A null payload returns early.
                ErlArray msgArray = (ErlArray)msg.GetValue("msg");
                if (msgArray == null)
                {
                    return;
                }
                RechargeModel.Instance.OnReceiveResetFirstCashState(msgArray);
            }, false);
        }

        /// <summary>
        /// 系统公告监听
        /// </summary>
        public void SystemInfoListen()
        {
            GlobalNet.addEvent("system_notice", (msg) =>
            {
                // The payload is passed on as a string with no null check.
                ErlType msgType = msg.GetValue("msg");
                SystemInfoModel.Instance.OnReceiveSystemInfoNotice(msgType.GetValueString());
            }, false);
        }

        /// <summary>
        /// 新的系统公告监听
        /// </summary>
        public void NewSystemInfoListen()
        {
            GlobalNet.addEvent("new_system_notice", (msg) =>
            {
                ErlType msgType = msg.GetValue("msg");
                SystemInfoModel.Instance.OnReceiveNewSystemInfoNotice(msgType.GetValueString());
            }, false);
        }

        /// <summary>
        /// 监听建筑临时队列增加
        /// </summary>
        public void BuildingTempQueueAddoListen()
        {
            GlobalNet.addEvent("buy_tmp_queue", (msg) =>
            {
                ErlArray msgArray = msg.GetValue("msg") as ErlArray;
            }, false);
        }

        /// <summary>
        /// 收到广播监听
        /// </summary>
        public void BroadcastListen()
        {
            GlobalNet.addEvent("broadcast", (msg) =>
            {
                ErlArray msgArray = msg.GetValue("msg") as ErlArray;
                if (msgArray != null)
                {
                    MarqueeModel.Instance.AddMarquee(msgArray);
                }
            }, false);
        }

        /// <summary>
        /// 喇叭监听
        /// </summary>
        public void HornInfoListen()
        {
            GlobalNet.addEvent("horn", (msg) =>
            {
                ErlArray msgArray = msg.GetValue("msg") as ErlArray;
                if (msgArray != null)
                {
                    HornModel.Instance.AddHornInfo(msgArray);
                }
            }, false);
        }

        /// <summary>
        /// GMKey监听
        /// </summary>
        public void GmKeyListen()
        {
            GlobalNet.addEvent("func_not_open", (msg) =>
            {
                // The model is updated before GMkeyChange is dispatched, so listeners read the new
                // state.
                ErlArray dertailArray = msg.GetValue("msg") as ErlArray;
                PlayerModel.Inst.InitGMType(dertailArray);
                Main.Inst.GlobalEvent.DispatchEvent(eName.GMkeyChange);
            }, false);
        }

        public void GetSalary(CallBack<bool> callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/official/get_award");
            // Both salary requests share mSalaryCallBack, so a reply to one can reach the callback set
            // by the other.
            mSalaryCallBack = callback;
            Access(message, OnGetSalaryBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 领取官衔工资
        /// </summary>
        public void GetOffcialSalary(CallBack<bool> callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/official/get_first_award");
            mSalaryCallBack = callback;
            Access(message, OnGetOffcialSalaryBack, NetDef.SendType.Queue);
        }

        private void OnGetOffcialSalaryBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // On failure, the callback receives false only for "official_error" or "have_awarded",
            // with IsErrorTips set on the message. Any other error returns without calling it.
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                if (mSalaryCallBack != null)
                {
                    ErlKVMessage message = obj as ErlKVMessage;
                    ErlString errString = message.GetValue("msg") as ErlString;
                    string errValue = errString.GetValueString();
                    if (errValue == "official_error" || errValue == "have_awarded")
                    {
                        message.IsErrorTips = true;
                        mSalaryCallBack(false);
                        return;
                    }
                }
                return;
            }
            ErlKVMessage back = obj as ErlKVMessage;
            ErlString backErr = back.GetValue("msg") as ErlString;
            // On success, [1] is the salary coin value and [0] is the award list. The award window
            // opens only when that list is non-empty.
            if (back != null && (back.GetValue("msg") is ErlArray))
            {
                ErlArray detailArr = back.GetValue("msg") as ErlArray;
                long salaryCoin = StringUtils.ToLong(detailArr.Value[1].GetValueString());
                PlayerModel.Inst.GetSalaryMaxOffice = salaryCoin;
                ErlArray awardArr = detailArr.Value[0] as ErlArray;
                List<AwardData> awardDatalist = PlayerModel.Inst.ParseAward(awardArr);
                if (awardDatalist != null && awardDatalist.Count > 0)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(awardDatalist, AwardCloseType.AutoClose);
                }
                mSalaryCallBack(true);
            }
        }

        private void OnGetSalaryBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                if (mSalaryCallBack != null)
                {
                    ErlKVMessage message = obj as ErlKVMessage;
                    ErlString errString = message.GetValue("msg") as ErlString;
                    string errValue = errString.GetValueString();
                    if (errValue == "official_error" || errValue == "have_awarded")
                    {
                        message.IsErrorTips = true;
                        mSalaryCallBack(false);
                        return;
                    }
                }
                return;
            }
            ErlKVMessage back = obj as ErlKVMessage;
            ErlString backErr = back.GetValue("msg") as ErlString;
            if (back != null && (back.GetValue("msg") is ErlArray))
            {
                ErlArray detailArr = back.GetValue("msg") as ErlArray;
                // Here the whole msg array is the award list, and PlayerModel.GetSalary runs after
                // it is parsed.
                List<AwardData> awardDatalist = PlayerModel.Inst.ParseAward(detailArr);
                if (awardDatalist != null && awardDatalist.Count > 0)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(awardDatalist, AwardCloseType.AutoClose);
                }
                PlayerModel.Inst.GetSalary();
                mSalaryCallBack(true);
            }
        }

        public void FeatsChangeListen()
        {
            // The pushed value is parsed as an int and synced as the feats resource count. A null
            // payload is ignored.
            GlobalNet.addEvent("feats_change", (msg) =>
             {
                 ErlType erlValue = msg.GetValue("msg");
                 if (erlValue == null)
                 {
                     return;
                 }
                 int value = StringUtils.Str2Int(erlValue.GetValueString());
                 PlayerModel.Inst.SyncCoinCount(ResType.Res_Feats, value);
             }, false);
        }

        public void OfficialChangeListen()
        {
            // The pushed value is parsed as an int and applied as the new official level.
            GlobalNet.addEvent("official_change", (msg) =>
            {
                ErlType erlValue = msg.GetValue("msg");
                if (erlValue == null)
                {
                    return;
                }
                int value = StringUtils.Str2Int(erlValue.GetValueString());
                PlayerModel.Inst.UpdateOfficalLv(value);
            }, false);
        }

        public void SendGetOtherUserInfo(string name, CallBack<ErlArray> callBack)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/get_role_by_name");
            message.AddValue("name", new ErlString(name));
            mOtherUserInfoCallBack = callBack;
            Access(message, OnReceiveOtherUserInfo, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 根据玩家UID 拉去玩家信息
        /// </summary>
        public void SendGetOtherUserInfo(long _UID, CallBack<ErlArray> _CallBack)
        {
            ErlKVMessage tempMessage = new ErlKVMessage("/game/role/get_role_by_id");
            // The numeric uid is sent as a string.
            tempMessage.AddValue("uid", new ErlString(_UID.ToString()));
            mOtherUserInfoCallBack = _CallBack;
            Access(tempMessage, OnReceiveOtherUserInfo, NetDef.SendType.Queue);
        }

        /// <summary>
        /// Shared by both lookup overloads. The msg array is forwarded only when it is an array and
        /// a callback is stored.
        /// </summary>
        private void OnReceiveOtherUserInfo(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed) return;
            if (obj is ErlKVMessage)
            {
                ErlKVMessage message = obj as ErlKVMessage;
                if (message != null && message.GetValue("msg") is ErlArray)
                {
                    ErlArray msgArray = message.GetValue("msg") as ErlArray;
                    if (mOtherUserInfoCallBack != null)
                        mOtherUserInfoCallBack(msgArray);
                }
            }
        }

        public void SendPurchase(PurchaseType type, CallBack<int> callback)
        {
            // The request carries no fields. The reply's msg is parsed as an int and passed to the
            // stored callback.
            ErlKVMessage message = new ErlKVMessage("/game/restore/buy");
            mCallBack10 = callback;
            Access(message, OnReceivePurchaseBack, NetDef.SendType.Queue);
        }

        private void OnReceivePurchaseBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed) return;
            ErlKVMessage back = obj as ErlKVMessage;
            if (back != null && back.GetValue("msg") is ErlType)
            {
                ErlType num = back.GetValue("msg") as ErlType;
                int purchaseLv = StringUtils.Str2Int(num.GetValueString());

                if (mCallBack10 != null)
                {
                    mCallBack10(purchaseLv);
                }
            }
        }

        /// <summary>
        /// 喇叭
        /// </summary>
        /// <param name="content"></param>
        /// <param name="back"></param>
        public void SendHornInfo(string content, CallBack back)
        {
            ErlKVMessage message = new ErlKVMessage("/game/horn_port/send_horn");
            message.AddValue("str", new ErlString(content));
            // The callback runs with no data only on a successful reply.
            Access(message, (conn, backMson, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage msg = backMson as ErlKVMessage;
                if (msg != null && back != null)
                {
                    back();
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 获取用户资源信息,为外挂做准备
        /// </summary>
        public void GetUserResInfoWithGM(bool needSync = false)
        {
            // An empty "NeedCheck" preference counts as "false". The request goes out only when
            // the preference parses true and no earlier request is pending.
            string val = UnityEngine.PlayerPrefs.GetString("NeedCheck");
            bool needCheck = StringUtils.Str2Bool((string.IsNullOrEmpty(val)) ? "false" : val);
            if (!needCheck || isSend)
            {
                return;
            }
            ErlKVMessage message = new ErlKVMessage("/game/role/get_token");
            Access(message, (connect, obj, state) =>
            {
                // Cleared before the state check, so a failed reply also allows the next call to
                // send again.
                isSend = false;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage back = obj as ErlKVMessage;
                ErlArray msgArr = (ErlArray)back.GetValue("msg");
                PlayerModel.Inst.CheckUserResForService(msgArr, needSync);
            }, NetDef.SendType.Queue);
            isSend = true;
        }

        /// <summary>
        /// Runs only when a Uid is known. Each batch is requested from inside the previous one's
        /// callback, so they complete in order. A failed step never invokes its callback, which
        /// ends the chain with IsInReconnect still true.
        /// </summary>
        public void SendGetInfoAfterReconnect()
        {
            if (!string.IsNullOrEmpty(PlayerModel.Inst.Uid))
            {
                PlayerModel.Inst.IsInReconnect = true;
                SendReGetUserInfo(() =>
                {
                    ReGetUserExtraInfo(() =>
                    {
                        ReGetUserAfterExtraInfo(() =>
                        {
                            GetInfoAfterReconnectSucceed();
                        });
                    });
                });
            }
        }

        /// <summary>
        /// Clears the reconnect flag before dispatching, so listeners of OnReconnectGetInfoBack see
        /// it as false.
        /// </summary>
        private void GetInfoAfterReconnectSucceed()
        {
            PlayerModel.Inst.IsInReconnect = false;
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnReconnectGetInfoBack);
        }

        /// <summary>
        /// 重新发送获取玩家基础数据
        /// </summary>
        /// <param name="back"></param>
        private void SendReGetUserInfo(CallBack back)
        {
            // Uses the same endpoint as GetUserInfo, but its handler skips MapModel.Init, the
            // delayed flourish update and the OnPlayerInfoInitOver event.
            ErlKVMessage message = new ErlKVMessage("/game/role/get_user");
            mReGetUserInfoCallBack = back;
            Access(message, ReGetUserInfoBack, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 重新获取玩家基础数据返回
        /// </summary>
        /// <param name="c"></param>
        /// <param name="obj"></param>
        /// <param name="state"></param>
        private void ReGetUserInfoBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed) return;

            ErlKVMessage message = obj as ErlKVMessage;
            ReadUserInfoData(message);

            // Invoked and cleared only on a successful reply. On failure the reconnect chain stops
            // here.
            if (mReGetUserInfoCallBack != null)
            {
                mReGetUserInfoCallBack();
            }
            mReGetUserInfoCallBack = null;
        }

        /// <summary>
        /// 重新获取玩家拓展数据
        /// </summary>
        public void ReGetUserExtraInfo(CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/get_extra_user");
            // Shares mExtraInfoCallback and its handler with GetUserExtraInfo.
            mExtraInfoCallback = callback;
            Access(message, OnGetUserExtraInfoCallBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// Element [0] is the hero-card exp pool and [1] is the dragon exp pool. Each is parsed as
        /// long and then cast to int. The guard rejects only an empty array, so a non-empty array
        /// needs both elements.
        /// </summary>
        private void ParseExpPool(ErlArray array)
        {
            if (array == null || array.Value.Length == 0)
                return;
            PlayerModel.Inst.SyncCoinCount(ResType.Res_HeroCardExpPool, (int)StringUtils.ToLong(array.Value[0].GetValueString()));
            PlayerModel.Inst.SyncCoinCount(ResType.Res_MagicDragonExpPool, (int)StringUtils.ToLong(array.Value[1].GetValueString()));
        }


        /// <summary>
        /// 重新获取玩家拓展数据
        /// </summary>
        public void ReGetUserAfterExtraInfo(CallBack callBack)
        {
            ErlKVMessage message = new ErlKVMessage("/game/role/get_data");
            // Shares mAfterExtraInfoCallback and its handler with GetUserAfterExtraInfo, so a
            // pending request of either kind has its callback replaced.
            mAfterExtraInfoCallback = callBack;
            Access(message, GetUserAfterExtraInfoCallBack, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 查看卡牌详情
        /// </summary>
        /// <param name="_UID"></param>
        /// <param name="_CallBack"></param>
        public void SendGetOtherHeroInfo(string _UID, CallBack<ErlArray> _CallBack)
        {
            ErlKVMessage tempMessage = new ErlKVMessage("/game/card_port/get_card_detail");
            tempMessage.AddValue("card_uid", new ErlString(_UID));
            // The callback receives the msg array, or null when msg is not an array, and only on a
            // successful reply.
            Access(tempMessage, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                ErlKVMessage message = obj as ErlKVMessage;
                ErlArray msgArray = message.GetValue("msg") as ErlArray;
                if (_CallBack != null)
                    _CallBack(msgArray);
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 查看龙城详情
        /// </summary>
        public void SendGetOtherDragonInfo(string _UID, CallBack<ErlArray> _CallBack)
        {
            ErlKVMessage tempMessage = new ErlKVMessage("/game/dragon_port/get_dragon_detail");
            tempMessage.AddValue("dragon_sid", new ErlString(_UID));
            // Same pattern as the card lookup: the id is sent as dragon_sid, and the callback gets
            // the msg array or null on success.
            Access(tempMessage, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;

                ErlKVMessage message = obj as ErlKVMessage;
                ErlArray msgArray = message.GetValue("msg") as ErlArray;
                if (_CallBack != null)
                    _CallBack(msgArray);
            }, NetDef.SendType.Queue);
        }
    }
}
