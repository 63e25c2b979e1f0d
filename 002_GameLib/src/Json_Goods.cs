/*
 * Holds one recharge goods entry and exposes its fields through read-only properties. It is filled
 * either by the dictionary constructor, which reads four required keys and several optional ones,
 * or by Init. Time, purchase-limit, gift and award fields come only from the setters, which parse
 * numeric strings. setEndTime also builds the localized end-date text.
 */
using HonorCore;
using HonorCore.Misc;
using HonorCore.Set;
using HonorCore.Time;
using HonorFore;
using System;
using System.Collections.Generic;

namespace GameLib
{
    public class Json_Goods
    {
        /// <summary>
        /// 充值此商品加的元宝数
        /// </summary>
        private string amount;
        /// <summary>
        /// 商品ID
        /// </summary>
        private string id;
        /// <summary>
        /// 1块钱兑换元宝数
        /// </summary>
        private string rate;
        /// <summary>
        /// 物品描述1
        /// </summary>
        private string desc1;
        /// <summary>
        /// 物品描述2
        /// </summary>
        private string desc2;
        /// <summary>
        /// 商品名称
        /// </summary>
        private string name;
        /// <summary>
        /// 首次充值是否翻倍领取
        /// </summary>
        private bool firstDouble;
        /// <summary>
        /// 商品显示
        /// </summary>
        private bool visible;
        /// <summary>
        /// 类型
        /// </summary>
        private int type;
        /// <summary>
        /// 消耗品highend 的描述
        /// </summary>
        private string limitdesc;

        /// <summary>
        /// Localized end-date text written only by setEndTime.
        /// </summary>
        private string timeDesc;

        /// <summary>
        /// 礼包显示条件相关
        /// </summary>
        private int groomType;
        /// <summary>
        /// Stored as the numeric value from setEndTime or setBeginTime, converted to a date only
        /// for timeDesc.
        /// </summary>
        private int endTime;
        private int begTime;
        private int buyCount;
        private int maxBuy;
        private int giftType;
        private int giftCount;
        private bool m_bGetAward;

        public string Amount { get { return amount; } }
        public string ID { get { return id; } }
        public string Rate { get { return rate; } }
        public string Desc1 { get { return desc1; } }
        /// <summary>
        /// Wraps the stored name in a texture path, e.g. "gift01" becomes
        /// "Texture/RechargeIcon/gift01"; an unset desc2 formats as empty and gives
        /// "Texture/RechargeIcon/".
        /// </summary>
        public string Desc2 { get { return string.Format("Texture/RechargeIcon/{0}", desc2); } }
        public string Name { get { return name; } }
        public bool IsFirstDouble { get { return firstDouble; } }
        public bool IsVisible { get { return visible; } }
        public int Type { get { return type; } }
        public string LimitDesc { get { return limitdesc; } }
        public string TimeDesc { get { return timeDesc; } }
        public int GroomType {get { return groomType; }}
        public int EndTime { get { return endTime; }}
        public int StartTime { get { return begTime; }}
        public int BuyCount { get { return buyCount; }}
        public int MaxBuyTime { get { return maxBuy; }}
        public int GiftType { get { return giftType; }}
        public int GiftCount { get { return giftCount; } }

        public bool IsGetAward { get { return m_bGetAward; } }

        public Json_Goods() { }

        public Json_Goods(Dictionary<string, object> data)
        {
            // These four keys are required; a missing one makes the Dictionary indexer throw
            // KeyNotFoundException.
            amount = data["amount"].ToString();
            id = data["goodsId"].ToString();
            rate = data["rate"].ToString();
            name = data["goodsName"].ToString();
            if (data.ContainsKey("desc1"))
            {
                desc1 = data["desc1"].ToString();
            }
            if (data.ContainsKey("desc2"))
            {
                desc2 = data["desc2"].ToString();
            }
            if (data.ContainsKey("firstDouble"))
            {
                // Only the exact string "1" counts as true; any other value, including "true",
                // gives false.
                firstDouble = data["firstDouble"].ToString() == "1" ? true : false;
            }
            if (data.ContainsKey("visible"))
            {
                visible = data["visible"].ToString() == "1" ? true : false;
            }
            if (data.ContainsKey("type"))
            {
                // int.Parse throws FormatException on non-numeric text, which aborts the whole
                // construction.
                type = int.Parse(data["type"].ToString());
            }
            if (data.ContainsKey("groomType"))
            {
                groomType = int.Parse(data["groomType"].ToString());
            }
        }

        /// <summary>
        /// Overwrites only the listed fields; limit text, times, counts and the award flag keep
        /// their previous values.
        /// </summary>
        public void Init(string _id, string _name, string _amount, string _rate, string _desc1, string _desc2, bool _bFirstDouble,
        bool _bVisiable, int _type, int _giftType, int _groomType)
        {
            id = _id;
            name = _name;
            amount = _amount;
            rate = _rate;
            desc1 = _desc1;
            desc2 = _desc2;
            firstDouble = _bFirstDouble;
            visible = _bVisiable;
            type = _type;
            giftType = _giftType;
            groomType = _groomType;
        }

        public void SetType(int _type)
        {
            type = _type;
        }

        public void setEndTime(string time)
        {
            // The parsed number is both stored and converted through TimeKit into a date whose
            // year, month and day fill the "SDKHandler_1" text.
            endTime = int.Parse(time);
            DateTime dt = TimeKit.GetDateTime(endTime);
            timeDesc = Lang.get("SDKHandler_1", dt.Year, dt.Month, dt.Day);
        }

        public void setBeginTime(string time)
        {
            begTime = int.Parse(time);
        }

        public void setBuyCount(string count)
        {
            // Like the other string setters, throws on non-numeric input and leaves the field
            // unchanged.
            buyCount = int.Parse(count);
        }

        public void setBuyMaxNum(string max)
        {
            maxBuy = int.Parse(max);
        }

        public void setGiftType(string type)
        {
            giftType = int.Parse(type);
        }

        public void setGiftNum(string num)
        {
            giftCount = int.Parse(num);
        }

        public void setGroomType(string type)
        {
            groomType = int.Parse(type);
        }

        public void setIsGetAward(bool ifGet)
        {
            // Only this setter changes the award flag; neither constructor nor Init touches it.
            m_bGetAward = ifGet;
        }

        public void setIfFirstDouble(bool isDouble)
        {
            firstDouble = isDouble;
        }

    }
}
