/*
 * Singleton that holds every resource skin from config, grouped by skin type, with the player's
 * current skin for each type and a flag per type saying whether the server's unlocked list has
 * been loaded. OpenView fetches the unlocked skin ids once per type and tags the matching entries.
 * ParseMineChatSkin and ParseMineCitySkin set the current skin from a server id, while ChangeSkin
 * and UnclockSkin send requests and update local state only in their reply callbacks. A city skin
 * adds an attribute, so every change to it dispatches an attribute recalculation. Dispose clears
 * the model and resets the singleton, so the next Inst rebuilds it from config.
 */
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Config;

namespace GameLib
{
    public class ResSkinModel : ModelBase
    {
        static ResSkinModel instance = null;
        public static ResSkinModel Inst
        {
            get
            {
                if (instance == null)
                    instance = new ResSkinModel();
                return instance;
            }
        }

        /// <summary>
        /// Filled only by the Parse methods and ChangeSkin. GetMineSkinData, GetSkinDataListByType
        /// and ChangeSkin index it directly, so the type's current skin must be set before they
        /// run.
        /// </summary>
        Dictionary<ResSkinType, ResSkinData> mineSkinDic = new Dictionary<ResSkinType, ResSkinData>();
        Dictionary<ResSkinType, List<ResSkinData>> ResSkinDataDic = new Dictionary<ResSkinType, List<ResSkinData>>();
        /// <summary>
        /// Keys are added together with the ResSkinDataDic lists, so only skin types that appear in
        /// config have a flag.
        /// </summary>
        Dictionary<ResSkinType, bool> IsGetNetData = new Dictionary<ResSkinType, bool>();

        public long mineChatSkinSid
        {
            get
            {
                // Returns 0 when no chat skin has been set yet or its entry is null.
                if (!mineSkinDic.ContainsKey(ResSkinType.Chat))
                    return 0;
                if (mineSkinDic[ResSkinType.Chat] == null)
                    return 0;
                return mineSkinDic[ResSkinType.Chat].Sid;
            }
        }

        public long mineCitySkinSid
        {
            get
            {
                if (!mineSkinDic.ContainsKey(ResSkinType.MapCity))
                    return 0;
                if (mineSkinDic[ResSkinType.MapCity] == null)
                    return 0;
                return mineSkinDic[ResSkinType.MapCity].Sid;
            }
        }

        ResSkinModel()
        {
            // Lists follow the config id order, and the first config of each type creates that
            // type's list and a false fetch flag.
            long[] sids = ConfigManager.Instance.GetConfigSidDic<ResSkinConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                ResSkinConfig config = ConfigManager.Instance.GetConfigFromDic<ResSkinConfig>(sids[i]);
                ResSkinType type = (ResSkinType)config.type;
                if (!ResSkinDataDic.ContainsKey(type))
                {
                    ResSkinDataDic.Add(type, new List<ResSkinData>());
                    IsGetNetData.Add(type, false);
                }
                ResSkinDataDic[type].Add(new ResSkinData(config));
            }
        }

        /// <summary>
        /// 获取当前皮肤数据
        /// </summary>
        public ResSkinData GetMineSkinData(ResSkinType type)
        {
            return mineSkinDic[type];
        }
        /// <summary>
        /// 设置当前聊天皮肤
        /// </summary>
        public void ParseMineChatSkin(long _sid)
        {
            // Builds a new ResSkinData object, separate from the list entry with the same id, so
            // the two objects do not share an unlock flag.
            mineSkinDic[ResSkinType.Chat] = new ResSkinData(GetConfig(ResSkinType.Chat, _sid));
        }
        /// <summary>
        /// 设置当前地图皮肤
        /// </summary>
        public void ParseMineCitySkin(long _sid)
        {
            mineSkinDic[ResSkinType.MapCity] = new ResSkinData(GetConfig(ResSkinType.MapCity, _sid));
            // The chat setter does not dispatch this event, because only the city skin contributes
            // an attribute.
            Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.ResSkin, false);
        }

        public List<KeyValuePair<long, int>> GetMineSkinAttrList()
        {
            List<KeyValuePair<long, int>> attrs = new List<KeyValuePair<long, int>>();
            // Returns the city skin's attrId paired with 0, or an empty list when no city skin is
            // set.
            if (mineSkinDic.ContainsKey(ResSkinType.MapCity) && mineSkinDic[ResSkinType.MapCity] != null)
            {
                attrs.Add(new KeyValuePair<long, int>(mineSkinDic[ResSkinType.MapCity].Config.attrId, 0));
            }
            return attrs;
        }
        /// <summary>
        /// 根据类型和sid获得皮肤的配置
        /// 如果没有sid的皮肤，那就返回默认
        /// </summary>
        public ResSkinConfig GetConfig(ResSkinType _type, long _sid)
        {
            // Scans the list: a matching id returns at once, otherwise the last config whose
            // unlock code is 0 is returned, or null if none has code 0. For example, with [A(0),
            // B(0), C] and an unknown id, the result is B.
            List<ResSkinData> dataList = ResSkinDataDic[_type];
            ResSkinConfig defaultConfig = null;
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].Sid == _sid)
                    return dataList[i].Config;
                if (dataList[i].Config.unclock[0] == 0)
                    defaultConfig = dataList[i].Config;
            }
            return defaultConfig;
        }

        public void UpdateResSkinData(ResSkinData _data)
        {
            // Replaces the first entry whose Config equals the given one, and does nothing when
            // there is no match.
            List<ResSkinData> list = ResSkinDataDic[(ResSkinType)_data.Config.type];
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Config.Equals(_data.Config))
                {
                    list[i] = _data;
                    return;
                }
            }
        }

        public List<ResSkinData> GetSkinDataListByType(ResSkinType _type)
        {
            // Works on a copy, so filtering leaves the stored list intact. It keeps skins that are
            // unlocked or flagged dedefaultShow, and iterates backwards so RemoveAt does not skip
            // entries.
            List<ResSkinData> tempList = new List<ResSkinData>(ResSkinDataDic[_type]);
            for (int i = tempList.Count - 1; i >= 0; i--)
            {
                if (!tempList[i].IsUnClock() && !tempList[i].Config.dedefaultShow)
                    tempList.RemoveAt(i);
            }
            for (int i = 0; i < tempList.Count; i++)
            {
                // Moves the current skin to the front. For example, [A, B, C] with current skin C
                // becomes [C, A, B].
                if (tempList[i].Sid == mineSkinDic[_type].Sid)
                {
                    ResSkinData data = tempList[i];
                    tempList.Remove(data);
                    tempList.Insert(0, data);
                }
            }
            return tempList;
        }

        /// <summary>
        /// 打开资源皮肤界面
        /// </summary>
        public void OpenView(ResSkinType _type)
        {
            // The flag is set only when the reply arrives, so a call made before that sends
            // another request.
            if (!IsGetNetData[_type])
            {
                GameNetBase.getNet<ResSkinNet>().GetInfo((int)_type,
                    delegate (ErlArray erlarr)
                    {
                        List<ResSkinData> list = ResSkinDataDic[_type];
                        for (int i = 0; i < erlarr.Value.Length; i++)
                        {
                            // The server sends ids as strings. Each id tags the first list entry
                            // with that id, and ids with no match are ignored.
                            long sid = StringUtils.Str2Long(erlarr.Value[i].GetValueString());
                            for (int j = 0; j < list.Count; j++)
                            {
                                if (list[j].Sid == sid)
                                {
                                    list[j].SetClockTagForServer(true);
                                    break;
                                }
                            }
                        }
                        IsGetNetData[_type] = true;
                    });
            }
        }

        public ResSkinData GetResSkinData(long _sid)
        {
            // Searches the Chat list first, then the MapCity list, and returns null when no skin
            // has that id.
            List<ResSkinData> templist = new List<ResSkinData>(ResSkinDataDic[ResSkinType.Chat]);
            templist.AddRange(new List<ResSkinData>(ResSkinDataDic[ResSkinType.MapCity]));
            for (int i = 0; i < templist.Count; i++)
            {
                if (templist[i].Sid == _sid)
                    return templist[i];
            }
            return null;
        }

        public void ChangeSkin(ResSkinData _data, CallBack _callback)
        {
            ResSkinType skinType = _data.SkinType;
            // Choosing the skin that is already current does nothing and never calls the callback.
            if (mineSkinDic[_data.SkinType].Sid == _data.Sid)
                return;
            GameNetBase.getNet<ResSkinNet>().SetSkin((int)skinType, _data.Sid,
                delegate ()
                {
                    // The current skin changes only after the server confirms.
                    mineSkinDic[_data.SkinType] = _data;
                    if (skinType == ResSkinType.MapCity)
                        Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.ResSkin, false);
                    if (_callback != null)
                        _callback();
                });
        }

        public void UnclockSkin(ResSkinData _data, CallBack<bool> _callback)
        {
            ResSkinType skinType = _data.SkinType;
            // When the local check fails, the callback gets false and no request is sent.
            if (!_data.CanUnClock(true))
            {
                if (_callback != null)
                    _callback(false);
                return;
            }
            GameNetBase.getNet<ResSkinNet>().UnlockSkin((int)skinType, _data.Sid,
                delegate ()
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ResSkin_Tip1", _data.Config.name), 0.5f, 0.0f, false);
                    // Tags the entry stored in the type list, which may be a different object than
                    // _data with the same id. The cost item is then removed from the bag locally.
                    SetSkinUnclock(_data.Sid);
                    if (_data.unClockCostData != null)
                        BagManager.Inst.RemoveItemData(_data.unClockCostData, _data.unClockCostData.count, true);
                    if (_callback != null)
                        _callback(true);
                });
        }

        public void SetSkinUnclock(long _sid)
        {
            ResSkinConfig skinConfig = ConfigManager.Instance.GetConfigFromDic<ResSkinConfig>(_sid);
            List<ResSkinData> list = ResSkinDataDic[(ResSkinType)skinConfig.type];
            for (int i = 0; i < list.Count; i++)
            {
                if (_sid == list[i].Sid)
                {
                    list[i].SetClockTagForServer(true);
                    return;
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // The current-skin dictionary is left as is, but a fresh instance is created on the
            // next Inst access anyway.
            ResSkinDataDic.Clear();
            IsGetNetData.Clear();
            instance = null;
        }
    }
}
