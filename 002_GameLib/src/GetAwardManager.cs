using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Shows gained awards in the GetAwardWindow and turns award lists into item lists and back.
    /// </summary>
    public class GetAwardManager
    {
        private static GetAwardManager instance;

        public static GetAwardManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GetAwardManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Awards that went to the mail box are left out; nothing opens for an empty list.
        /// </summary>
        public void ShowGetAwardWindow(List<AwardData> awards, AwardCloseType closeType = AwardCloseType.AutoClose, string title = null, CallBack closeCallBack = null, bool isFirst = false)
        {
            ShowGetAwardWindow(AwardListToItemList(awards), closeType, title, closeCallBack, isFirst);
        }

        /// <summary>
        /// The window gets [items, close type, title, close callback, first-award flag].
        /// </summary>
        public void ShowGetAwardWindow(List<ItemData> items, AwardCloseType closeType = AwardCloseType.AutoClose, string title = null, CallBack closeCallBack = null, bool isFirst = false)
        {
            if (items == null || items.Count == 0)
            {
                if (closeCallBack != null)
                {
                    closeCallBack();
                }
                return;
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.GetAwardWindow, ELoadType.Async, items, closeType, title, closeCallBack, isFirst);
        }

        /// <summary>
        /// Config award rows are [sid, count].
        /// </summary>
        public List<AwardData> ConfigArryToAwardList(long[][] config)
        {
            List<AwardData> list = new List<AwardData>();
            for (int i = 0; config != null && i < config.Length; i++)
            {
                AwardData data = new AwardData();
                data.sid = config[i][0];
                data.num = config[i].Length > 1 ? (int)config[i][1] : 1;
                list.Add(data);
            }
            return list;
        }

        public List<AwardData> ItemListToAwardList(List<ItemData> items)
        {
            List<AwardData> list = new List<AwardData>();
            for (int i = 0; items != null && i < items.Count; i++)
            {
                AwardData data = new AwardData();
                data.sid = items[i].sid;
                data.uid = items[i].uid;
                data.num = items[i].count;
                list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// Entries that went to the mail box or have no config are left out.
        /// </summary>
        public List<ItemData> AwardListToItemList(List<AwardData> awards)
        {
            List<ItemData> list = new List<ItemData>();
            for (int i = 0; awards != null && i < awards.Count; i++)
            {
                if (awards[i].IsMailGet)
                {
                    continue;
                }
                ItemData item = awards[i].GetItemData;
                if (item != null)
                {
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
