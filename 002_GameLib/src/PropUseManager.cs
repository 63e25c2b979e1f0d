/*
 * Turns a request to use an item into the action its item child type needs. It checks the
 * configured once-use limit and the item's own CanUse, then narrows how many may be used.
 * Depending on the type, it sends the use straight to the bag service, asks for a count in a
 * popup, or opens a type-specific window. BuyAndUseProp instead buys and uses in one shop request.
 * After a bag use succeeds, ShowUsePropTip shows a floating message built from the server reply or
 * the item config, and then the caller's action runs.
 */
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    public class PropUseManager
    {
        static PropUseManager instance;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static PropUseManager Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new PropUseManager();
                }
                return instance;
            }
        }

        public void BuyAndUseProp(Def.ShopType _type,long _sid,long itemId,int buyCount=1,CallBack<ErlArray> back=null)
        {
            // The item data is built only to read the child type from its config; the purchase
            // itself is sent with _sid and buyCount.
            ItemData data = ItemData.GetNewItemData(itemId, null, buyCount);
            ItemChildType itemType = (ItemChildType)data.baseData.childType;

            // A city-move item is refused near a town area, using the same check as protection
            // items, before any request is sent.
            if (itemType == ItemChildType.city_move && !CheckProtectItemUseLimitByDistanceToCity())
            {
                return;
            }

            GameNetBase.getNet<ShopNet>().ShopBuyAndUse(_type, _sid, buyCount, (erlArray) =>
            {
                if (back != null)
                {
                    back(erlArray);
                }
            });
        }
        public void UseProp(long _sid,int _CanUseCount=1,System.Action action = null,bool mestShowAdjust=false)
        {
            UseProp(ItemData.GetNewItemData(_sid, null, _CanUseCount),action,mestShowAdjust);
        }

        public void UseProp(ItemData _data, System.Action action = null, bool mestShowAdjust = false)
        {
            ItemChildType itemType = (ItemChildType)_data.baseData.childType ;

            // An onceUse of 0 in the config means the item cannot be used here, so only a warning
            // is logged.
            if (_data.baseData.onceUse==0)
            {
                Log.Warning("配置君表示不可使用:"+_data.sid);
                return;
            }

            if (!_data.CanUse())
            {
                return;
            }
            // Upper bound for one use is the smaller of the per-use cap and the owned count:
            // onceUse 10 with count 3 gives 3. Some cases below lower it further.
            int nUseCount = Mathf.Min( _data.baseData.onceUse, _data.count);
            string[][] useResults = _data.baseData.useResult;
            switch (itemType)
            {
                case ItemChildType.temp_queue_goods:
                    {
                        if (VIPModel.Inst.GetNextCanAddBuildingVipConfig() == null)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("BagViewController_5"), 0.5f);
                            return;
                        }
                        // Gated types jump into the shared box_goods path once their check passes,
                        // and they keep nUseCount as narrowed.
                        goto case ItemChildType.box_goods;

                    }
                case ItemChildType.recovery_goods:  //恢复类
                    {
                            // A first result of "0" skips the resource capacity check.
                            if (useResults[0][0] != "0")
                            {
                                ResType resType = (ResType)int.Parse(useResults[0][0]);
                                int perRecoverCount = int.Parse(useResults[0][1]);

                                if (PlayerModel.Inst.CheckCoinOverflow(resType, perRecoverCount))
                                {
                                    return;
                                }

                                int LimitCount = (int)(PlayerModel.Inst.GetCoinMaxCount(resType) - PlayerModel.Inst.GetCoinCount(resType));
                                // Limits uses to what fits below the resource cap. Example: max
                                // 1000, current 250 and 300 per item give a limit of 750, and 750
                                // / 300 = 2, so 3 owned becomes 2.
                                nUseCount = Mathf.Min(nUseCount, LimitCount / perRecoverCount);
                            }
                            goto case ItemChildType.box_goods;
                    }
                case ItemChildType.barracks_goods: //补充兵营可承载兵力使用
                    {
                        BuildingItemData barracks = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack);
                        if (!barracks.IsUnLock())
                        {
                            string str = Lang.get("BuildingUpgrade_HasnotUnlock", barracks.GetName());
                            PopViewManager.Instance.ShowFloatView(str, 0.5f);

                            return;
                        }

                        if (DrillGroundModel.Inst.Data.BarracksSurplusCapacity <= 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Full"), 0.5f);
                       

                            return;
                        }
                        // Each item adds useResults[0][0] capacity, and the count allows one more
                        // than the number that fits whole. Example: surplus 250 and 100 per item
                        // give 250 / 100 + 1 = 3.
                        nUseCount = Mathf.Min(nUseCount,DrillGroundModel.Inst.Data.BarracksSurplusCapacity/StringUtils.Str2Int(useResults[0][0])+1);
                        goto case ItemChildType.box_goods;
                    }
                case ItemChildType.protect_goods:
                    {
                        if (!CheckProtectItemUseLimitByDistanceToCity())
                        {
                            return;
                        }
                        goto case ItemChildType.box_goods;
                    }
                case ItemChildType.box_goods:
                case ItemChildType.level_box_goods:
                case ItemChildType.buff_goods:
                case ItemChildType.box_Res:
                case ItemChildType.lv_Lock_Box:
                case ItemChildType.activity_box:
                case ItemChildType.skin_goods:
                case ItemChildType.buff_goods_res:
                    {
                        // A single usable item is sent at once unless the caller forces the count
                        // popup with mestShowAdjust.
                        if (nUseCount == 1 && !mestShowAdjust)
                        {
                            GameNetBase.getNet<BagNet>().UseBagPropInfo(_data.sid, nUseCount, (obj) =>
                            {
                                ShowUsePropTip(obj, _data, 1);

                                if (action != null)
                                {
                                    action();
                                }
                            });
                        }
                        else
                        {
                            // The popup caps the choice at nUseCount and preselects the smaller of
                            // that and usualUseCount.
                            PopViewManager.Instance.ShowUsePopView(_data, nUseCount, Mathf.Min(nUseCount, _data.baseData.usualUseCount), Lang.get("Common_CanUseNum", nUseCount), true, Lang.get("Common_Use"), (count, args) =>
                            {
                                // A zero or negative count from the popup is rejected with a
                                // warning, and no request is sent.
                                if (count <= 0)
                                {
                                    Log.Warning("不可使用0个道具");
                                    return;
                                }

                                GameNetBase.getNet<BagNet>().UseBagPropInfo(_data.sid, count, (obj) =>
                                {
                                    ShowUsePropTip(obj, _data, count);
                                    if (action != null)
                                    {
                                        action();
                                    }
                                });
                            });
                        }
                        break;
                    }
                case ItemChildType.trumpet:
                    HornModel.Instance.ShowHornWindow(_data.sid);
                    break;
                case ItemChildType.city_move:
                    MapViewController.MoveCity();
                    break;
                case ItemChildType.lock_Box:
                    // Lock boxes pass the caller's action to their own window instead of running
                    // it here.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.LockBoxUseWindow, ELoadType.Default,_data, action);
                    break;
                default:
                    // Unhandled child types show a message with the type name appended.
                    PopViewManager.Instance.ShowFloatView(Lang.get("PropUseManager_1") + itemType, 0.5f);
                    break;
            }
        }

        /// <summary>
        /// 检测该位置是否为城堡城镇等不能使用防护道具的位置
        /// </summary>
        /// <returns></returns>
        bool CheckProtectItemUseLimitByDistanceToCity()
        {
            // Uses the player's city map position truncated to integers and a range of 1. Near a
            // town area it shows a tip with the map's limit size and returns false.
            if (MapModel.Instance.IsCityPosNearTownArea((int)MapModel.Instance.myCityMapPos.x, (int)MapModel.Instance.myCityMapPos.y, 1))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_UseProtectItem_LimitByLocalization",MapModel.Instance.MapCityLimitSize));
                return false;
            }
            return true;
        }

        public void ShowUsePropTip(ErlArray infoArr, ItemData data, int UseCount = 1)
        {
            ItemChildType childType = (ItemChildType)data.baseData.childType;
            // Child types without a case here, such as plain boxes, show no tip.
            switch (childType)
            {
                case ItemChildType.recovery_goods:  //补充类
                    {
                        // The first reply element is read as a pair of resource name and added
                        // amount; the name, with its first letter upper-cased, selects the "Res_"
                        // language key.
                        ErlArray arr = infoArr.Value[0] as ErlArray;
                        string kind = GameUtils.UpperFirst(arr.Value[0].GetValueString());//资源名
                        string count = arr.Value[1].GetValueString(); //数量
                        string type = Lang.get("Res_" + kind);
                        GameAudioManager.Inst.PlayAudioByID(18);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Common_Tip_Add", type, count), 0.5f);
                        break;
                    }
                case ItemChildType.barracks_goods: //补充类
                    {
                        // The shown gain is computed locally, not read from the reply: 100 per
                        // item used 3 times shows + 300.
                        int capacity = StringUtils.Str2Int(data.baseData.useResult[0][0]) * UseCount;
                        PopViewManager.Instance.ShowFloatView(Lang.get("Barrack_Finish4") + " + " + capacity, 0.5f);
                        break;
                    }
                case ItemChildType.buff_goods://增益状态道具
                case ItemChildType.protect_goods://保护外功道具使用
                case ItemChildType.buff_goods_res:
                    string newBuild = data.name + Lang.get("PropUseManager_2");
                    PopViewManager.Instance.ShowFloatView(newBuild, 0.5f);
                    break;
                case ItemChildType.temp_queue_goods: //城建队列恢复道具使用
                    PopViewManager.Instance.ShowFloatView(data.name + Lang.get("Tips_UseSucceed"), 0.5f);
                    break;
                case ItemChildType.skin_goods:
                    PopViewManager.Instance.ShowFloatView(Lang.get("ResSkin_Tip1",data.baseData.name), 0.5f);

                    break;
            }
        }
    }
}
