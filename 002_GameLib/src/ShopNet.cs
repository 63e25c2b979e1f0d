/*
 * Maps shop types to server shop names and back, and sends get, buy, refresh and buy-and-use
 * requests to the shop routes. ShopGet, ShopBuy and ShopRefresh take the server name as a string.
 * ShopBuyAndUse converts a ShopType itself and passes the reply to BagNet. OnShopChange registers
 * a push handler that allows the named shop to refresh and broadcasts a UI refresh event. The
 * request methods pass replies on only when the receive state is Succeed.
 */
using HonorCore.Net;
using static GameLib.Def;
using GameLib;
using HonorCore.Net.Erl;
using HonorCore.Misc;
namespace GameLib
{
    public class ShopNet : GameNetBase
    {
        /// <summary>
        /// Example: ShopType.VIP gives "vip". Unmapped types, including ShopType.end, log an error
        /// and return an empty string, which callers such as ShopBuyAndUse then send as the shop
        /// name.
        /// </summary>
        public static string GetServerTypeWithShopType(Def.ShopType type)
        {
            string key = string.Empty;
            switch (type)
            {
                case ShopType.Mall:
                    key = "common";
                    break;
                case ShopType.ArmyGroup:
                    key = "corps";
                    break;
                case ShopType.TownSpecialty:
                    key = "town_speciality";
                    break;
                case ShopType.VIP:
                    key = "vip";
                    break;
                case ShopType.MagicDragonHole:
                    key = "cave";
                    break;
                case ShopType.HalfPrice:
                    key = "half_price";
                    break;
                case ShopType.end:
                default:
                    HonorCore.Log.Error("未定义商店通讯键:" + type);
                    break;
            }
            return key;
        }

        /// <summary>
        /// The reverse of GetServerTypeWithShopType; unknown keys fall through to ShopType.end.
        /// </summary>
        private Def.ShopType GetShopTypeWithServerType(string _typeStr)
        {
            Def.ShopType _type = ShopType.end;
            switch (_typeStr)
            {
                case "common":
                    _type = ShopType.Mall;
                    break;
                case "corps":
                    _type = ShopType.ArmyGroup;
                    break;
                case "town_speciality":
                    _type = ShopType.TownSpecialty;
                    break;
                case "vip":
                    _type = ShopType.VIP;
                    break;
                case "cave":
                    _type = ShopType.MagicDragonHole;
                    break;
                case "half_price":
                    _type = ShopType.HalfPrice;
                    break;
                default:
                    HonorCore.Log.Error("未定义商店通讯键:" + _typeStr);
                    break;
            }
            return _type;
        }

        /// <summary>
        /// type is the server shop name string, not a ShopType. The callback gets msg as ErlArray,
        /// or null for other types.
        /// </summary>
        public void ShopGet(string type, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/shop/get");
            msg.AddValue("sname", new ErlString(type));

            Access(msg, (c, obj, state) => {
                ErlKVMessage m = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlArray replyArray = m.GetValue("msg") as ErlArray;
                if (callback != null) {
                    callback.Invoke(replyArray );
                }
            });
        }

        /// <summary>
        /// Sends shop name, item sid and count to the buy route. Failed receives return without
        /// calling back.
        /// </summary>
        public void ShopBuy(string type, int sid, int number, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/shop/buy");
            msg.AddValue("sname", new ErlString(type));
            msg.AddValue("sid", new ErlInt(sid));
            msg.AddValue("number", new ErlInt(number));

            Access(msg, (c, obj, state) => {
                ErlKVMessage m = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlArray replyArray = m.GetValue("msg") as ErlArray;
                if (callback != null) {
                    callback.Invoke(replyArray );
                }
            });
        }

        /// <summary>
        /// Same shape as ShopGet but on the refresh route.
        /// </summary>
        public void ShopRefresh(string type, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/shop/refresh");
            msg.AddValue("sname", new ErlString(type));

            Access(msg, (c, obj, state) => {
                ErlKVMessage m = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlArray replyArray = m.GetValue("msg") as ErlArray;
                if (callback != null) 
                {
                    callback.Invoke(replyArray );
                }
            });
        }

        //直买直用
        public void ShopBuyAndUse(ShopType type, long sid, int number, CallBack<ErlArray> callback)
        {
            // Converts the enum to its server name here, unlike the other request methods, which
            // receive the name ready-made.
            string serverType = GetServerTypeWithShopType(type);
            ErlKVMessage msg = new ErlKVMessage("/game/shop/buy_use");
            msg.AddValue("sname", new ErlString(serverType));
            // sid is a long but is sent as a 32-bit ErlInt, so a value outside the int range wraps
            // in the unchecked cast.
            msg.AddValue("sid", new ErlInt((int)sid));
            msg.AddValue("number", new ErlInt(number));
            Access(msg, (c, obj, state) => {
                ErlKVMessage m = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                // BagNet.HandleBagItemUse processes the reply, and the array it returns is what
                // the callback receives.
                ErlArray replyArray = getNet<BagNet>().HandleBagItemUse(m, null);
                if (callback != null) {
                    callback.Invoke(replyArray );
                }
            });
        }

        public void OnShopChange()
        {
            GlobalNet.addEvent("shop_hot_dis_change", msg =>
                {
                    ErlType type = msg.GetValue("msg");
                    // A push without a msg value is ignored entirely, including the UI event.
                    if (type == null)
                    {
                        return;
                    }
                    string shopType = type.GetValueString();
                    // An unknown name maps to ShopType.end. The ShopDic indexer throws
                    // KeyNotFoundException for an absent key, and a null entry skips the refresh
                    // flag.
                    Def.ShopType _type = GetShopTypeWithServerType(shopType);
                    ShopData data = ShopModel.Instance.ShopDic[_type];
                    if (data != null)
                    {
                        data.OnAllowRefresh(true);
                    }
                    // Dispatched whenever the push carried a msg value, even when the shop entry
                    // was null.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshShopViewForServerData);
                }, false);
        }
    }
}
