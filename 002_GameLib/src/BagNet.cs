/*
 * Sends bag (storage) requests to the game server and applies the replies: fetching one bag or all
 * bags, using an item, selling one or several items, and taking server pushes that add items. Each
 * request builds an ErlKVMessage with a route and keyed values and passes it to Access together
 * with a reply handler. Every reply handler returns early unless the state is Succeed, and only
 * the sell handler has a failure path. The callbacks for the one-bag, all-bag and sell requests
 * live in instance fields, so a newer request of the same kind replaces the callback an earlier
 * reply will call, while the use request keeps its callback inside a lambda. UpdateBag must be
 * called once for pushed additions to reach BagManager.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using ReceiveFunState = HonorCore.Net.NetDef.ReceiveFunState;

namespace GameLib
{
    /// <summary>
    /// 包裹部分网络交互
    /// </summary>
    public class BagNet : GameNetBase
    {
        #region 向服务器请求信息
        /// <summary>
        /// Completion callback for GetAllBagInfo, replaced by each call and run after every bag in
        /// the reply has been read into BagManager.
        /// </summary>
        private CallBack m_callback;
        /// <summary>
        /// Success callback shared by both sell overloads; it receives the award list parsed from
        /// the sell reply.
        /// </summary>
        private CallBack<object> m_ObjCallback;
        /// <summary>
        /// Failure callback for selling; only the multi-item overload sets it, and the single-item
        /// overload clears it.
        /// </summary>
        private CallBack m_FailCallback;
        /// <summary>
        /// Receives the whole reply message of GetOneBagInfo, unparsed.
        /// </summary>
        private CallBack<object> m_oneBagCallback;

        /// <summary>
        /// 获得单个背包的信息
        /// </summary>
        public void GetOneBagInfo(string _bagtype, CallBack<object> _callback = null)
        {
            ErlKVMessage sendMessage = new ErlKVMessage("/game/storage/get_storage");
            sendMessage.AddValue("storage_type", new ErlString(_bagtype));
            // Stored in its own field, separate from the sell callbacks.
            m_oneBagCallback = _callback;
            Access(sendMessage, OnGetOneBagInfoCallBack);
        }

        private void OnGetOneBagInfoCallBack(Connect _Connect, object _ReturnMessage, ReceiveFunState _ReceiveState)
        {
            // On a failed reply nothing is called, so the caller's callback never runs for this
            // request.
            if (_ReceiveState != ReceiveFunState.Succeed)
            {
                return;
            }
            var _erlMassge = _ReturnMessage as ErlKVMessage;

            if (m_oneBagCallback != null)
            {
                // The message is handed over as is; reading its contents is left to the callback.
                m_oneBagCallback(_erlMassge);
            }
        }

        /// <summary>
        /// 获得玩家的背包信息
        /// </summary>
        public void GetAllBagInfo(CallBack _callback = null)
        {
            ErlKVMessage sendMessage = new ErlKVMessage("/game/storage/get");
            m_callback = _callback;
            Access(sendMessage, OnGetAllBagInfoCallBack);
        }

        /// <summary>
        /// 获取玩家所有背包信息的回调
        /// </summary>
        private void OnGetAllBagInfoCallBack(Connect _Connect, object _ReturnMessage, ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != ReceiveFunState.Succeed)
            {
                return;
            }
            var _erlMassge = _ReturnMessage as ErlKVMessage;

            // The reply's "msg" value is an array with one entry per bag.
            ErlArray bagArray = _erlMassge.GetValue("msg") as ErlArray;
            for (int i = 0; i < bagArray.Value.Length; i++)
            {
                ErlArray bagInfoArray = bagArray.Value[i] as ErlArray;
                // Each bag entry is a pair: element 0 is the bag type name, parsed into
                // ItemBagType, and element 1 is the array of that bag's items.
                ItemBagType bagType = GameUtils.EnumParse<ItemBagType>(bagInfoArray.Value[0].GetValueString());

                BagManager.Inst.ReadBagInfo(bagType, bagInfoArray.Value[1] as ErlArray);
            }

            // The callback runs only after the loop, so it sees every bag already stored in
            // BagManager.
            if (m_callback != null)
            {
                m_callback();
            }
        }

        /// <summary>
        /// 使用道具
        /// </summary>
        public void UseBagPropInfo(long _sid, int _count, CallBack<ErlArray> _callback = null)
        {
            ErlKVMessage sendMessage = new ErlKVMessage("/game/storage/use");
            sendMessage.AddValue("sid", new ErlInt((int)_sid));
            sendMessage.AddValue("num", new ErlInt(_count));
            
            Access(sendMessage, (_Connection, _ReturnMessage, _ReceiveFunState) =>
            {
                if (_ReceiveFunState != ReceiveFunState.Succeed)
                {
                    return;
                }
                var _erlMessage = _ReturnMessage as ErlKVMessage;
                // The item data built from the sid and count is passed so HandleBagItemUse can
                // remove the used items from the bag after the effect is applied.
                var _rewardErl = this.HandleBagItemUse(_erlMessage, ItemData.GetNewItemData(_sid, null, _count));
                if(_callback != null)
                {
                    _callback(_rewardErl);
                }
            });
        }

        // 处理道具使用后的返回结果
        public ErlArray HandleBagItemUse(ErlKVMessage message, ItemData data)
        {
            // use物品内容，包括物品的类型和返回结果
            ErlArray useResultErl = ((List<object>)message.Value)[1] as ErlArray;
            // 道具使用的返回结果
            ErlArray resultErl = useResultErl.Value[1] as ErlArray;
            // 道具使用的类型
            ItemChildType type = GameUtils.EnumParse<ItemChildType>(useResultErl.Value[0].GetValueString());

            // Each item kind reads the result differently; a kind with no case here still gets the
            // removal below and the return value.
            switch(type)
            {
                case ItemChildType.recovery_goods:
                    ErlArray t_castle_info = resultErl.Value[1] as ErlArray;
                    UserInfoNet.HanlderPvpSomeInfo(t_castle_info);
                    break;
                case ItemChildType.box_goods:
                case ItemChildType.level_box_goods:
                case ItemChildType.lock_Box:
                case ItemChildType.lv_Lock_Box:
                    // For every box kind the result is an award list; an empty list shows a notice
                    // instead of the award window.
                    List<AwardData> awards = PlayerModel.Inst.ParseAward(resultErl);
                    if(awards.Count > 0)
                    {
                        var awardManager = GetAwardManager.Instance;
                        awardManager.ShowGetAwardWindow(awards);
                    }
                    else
                    {
                        Log.Warning("道具使用未返回信息数据");
                        PopViewManager.Instance.ShowFloatView(Lang.get("BagNet_1"));
                    }
                    break;
                case ItemChildType.barracks_goods:
                    // 空闲兵营增加数量
                    int addSoldierNum = int.Parse(useResultErl.Value[1].GetValueString());
                    DrillGroundModel.Inst.Data.IdleSoldierCount += addSoldierNum;
                    // The event is raised after the count changes, so listeners read the new
                    // total.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                    break;
                case ItemChildType.buff_goods:
                case ItemChildType.buff_goods_res:
                    // buff type
                    long buffId = long.Parse(resultErl.Value[0].GetValueString());
                    int buffType = int.Parse(resultErl.Value[1].GetValueString());
                    // The third result value minus the buff type gives castTime; for example 500
                    // and 20 give 480.
                    int castTime = int.Parse(resultErl.Value[2].GetValueString()) - buffType;
                    // 播放使用的音效
                    GameAudioManager.Inst.PlayAudioByID(18);
                    BuffModel.Instance.AddBuffQueue(buffId, buffType, castTime);

                    // After the buff is queued, a resource update for Res_Rmb with value 0 is
                    // raised.
                    HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate,
                        ResType.Res_Rmb, 0);

                    break;
                case ItemChildType.protect_goods:
                    int addTokenTime = int.Parse(resultErl.Value[1].GetValueString());
                    GameAudioManager.Inst.PlayAudioByID(18);
                    // The running shield timer is removed before the protection state is updated
                    // with the added time.
                    TimerManager.RemoveTimer(SpecialWindowModel.Inst.UseSheildTokenTimer);
                    PlayerModel.Inst.UpdateProtectedStateMsgQueue(addTokenTime);
                    break;
                case ItemChildType.error_mod:
                    PopViewManager.Instance.ShowFloatView(Lang.get("BagNet_2"));
                    // The award list is parsed here, but the returned list is not used.
                    PlayerModel.Inst.ParseAward(resultErl);
                    break;
                case ItemChildType.skin_goods:
                    // The skin id comes from the item's static use data, not from the server
                    // reply, so this case needs a non-null data.
                    var unclockSkinId = StringUtils.Str2Long(data.baseData.useResult[0][0]);
                    ResSkinModel.Inst.SetSkinUnclock(unclockSkinId);
                    break;
                case ItemChildType.temp_queue_goods:
                    TempQueueManagement.Instance.AddTempQueueInfo(QueueTypeEnum.Building, 
                                                           new TempQueueInfo(resultErl));
                    break;
            }

            // HandleBagItemUse is public and may be called with null data, in which case the bag
            // is left unchanged.
            if(data != null)
            {
                BagManager.Inst.RemoveItemData(data, data.count);
            }

            // The kind-specific result is returned, and UseBagPropInfo hands it to its callback.
            return resultErl;
        }

        /// <summary>
        /// 移除包裹道具
        /// </summary>
        public void SellBagPropInfo(long _sid, int _count, CallBack<object> _callback = null)
        {
            ErlKVMessage sendMessage = new ErlKVMessage("/game/storage/sell");
            // The single-item format is "sid,count", for example "1001,3", with no trailing comma.
            sendMessage.AddValue("props", new ErlString(string.Format("{0},{1}", _sid, _count)));
            // The callbacks are kept in shared fields, so a second sell started before the first
            // reply arrives replaces the callbacks the first reply will call. Clearing m_FailCallback
            // stops a fail callback left by an earlier multi-item sell from firing for this one.
            m_ObjCallback = _callback;
            m_FailCallback = null;
            Access(sendMessage, OnRemoveBagPropCallBack);
        }

        /// <summary>
        /// 移除包裹道具（多物品）
        /// </summary>
        public void SellBagPropInfo(KeyValuePair<long, int>[] items, CallBack<object> _callback = null
            , CallBack _failBack = null)
        {
            string msg = "";
            System.Text.StringBuilder _strBuilder = new System.Text.StringBuilder();
            // Each item adds "sid,count,", so items (5,2) and (7,1) produce "5,2,7,1," with a
            // trailing comma; an empty array sends an empty string.
            for (int i = 0; i < items.Length; i++)
            {
                _strBuilder.Append(string.Format("{0},{1}", items[i].Key, items[i].Value));
                _strBuilder.Append(",");
            }
            msg = _strBuilder.ToString();
            ErlKVMessage sendMessage = new ErlKVMessage("/game/storage/sell");
            sendMessage.AddValue("props", new ErlString(msg));
            m_ObjCallback = _callback;
            m_FailCallback = _failBack;
            Access(sendMessage, OnRemoveBagPropCallBack);
        }

        private void OnRemoveBagPropCallBack(Connect _Connect, object _ReturnMessage, ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != ReceiveFunState.Succeed)
            {
                // Only the failure path calls m_FailCallback; the success path ignores it.
                if (m_FailCallback != null)
                {
                    m_FailCallback();
                }
                return;
            }
            var _erlMessage = _ReturnMessage as ErlKVMessage;
            // As in the use reply, the second element of the reply list holds the result, parsed
            // here into an award list for the callback.
            List<AwardData> res = PlayerModel.Inst.ParseAward(((List<object>)_erlMessage.Value)[1] as ErlArray);
            if (m_ObjCallback != null)
            {
                m_ObjCallback(res);
            }
        }
        #endregion

        #region 服务器推送数据
        /// <summary>
        /// 更新背包信息
        /// </summary>
        public void UpdateBag()
        {
            // Registers a handler for the "add_storage" push; each call to UpdateBag adds one more
            // registration.
            GlobalNet.addEvent("add_storage", delegate (ErlKVMessage msg)
            {
                ErlArray valueErl = msg.GetValue("msg") as ErlArray;

                // A missing or empty "msg" array is ignored, so BagManager only ever receives a
                // non-empty push.
                if (valueErl == null || valueErl.Value.Length < 1)
                {
                    return;
                }

                List<ItemData> itemList = BagManager.ParseErlToItemDataList(valueErl);

                BagManager.Inst.AddItemData(itemList);
            });
        }
        #endregion
    }
}
