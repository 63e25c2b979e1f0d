/*
 * Wraps one city defence item: it loads its config by sid and derives per-star limits, where the
 * star is the current level of the defensive wall building. Each limit indexes a config array with
 * Star - 1, and some pass the value through AddAttrModel for attribute bonuses. The queue-based
 * counts read the argument array of CityDefenceModel's current queue entry.
 */
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Config;

namespace GameLib
{
    public class CityDefenceData
    {
        //保存Id
        private long m_nSid;
        //基础数据
        private CityDefenceConfig m_BaseData;
        //需要的等级
        private int m_nNeedLv;
        //数量
        private int count;
        //建造数量
        private int buildCount;
        //Sid
        public long Sid
        {
            get { return m_nSid; }
        }
        //基础数据
        public CityDefenceConfig BaseData
        {
            get { return m_BaseData; }
        }
        //星级
        public int Star
        {
            get
            {
                // Star is not stored here; it is read live from the defensive wall building, so
                // every limit below changes as soon as the wall's level changes.
                BuildingItemData data = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.DefensiveWall);
                return data.LV;
            }
        }
        //需要等级
        public int NeedLv
        {
            get { return m_nNeedLv; }
        }
        //数量
        public int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }
        //已经建造数量
        public int BuildingCount
        {
            get 
            {
                if (CityDefenceModel.Instance.GetQueueData != null)
                {
                    // Arg is cast to an object array and element 1 is parsed as an int; with Arg
                    // {3, 10} this returns 10.
                    object[] data = (object[])CityDefenceModel.Instance.GetQueueData.Arg;
                    return StringUtils.Str2Int(data[1].ToString());
                }
                else
                {
                    return 0;
                }
            }
        }
        //建造数量
        public int BuildingNumber
        {
            get
            {
                if (CityDefenceModel.Instance.GetQueueData != null)
                {
                    object[] data = (object[])CityDefenceModel.Instance.GetQueueData.Arg;
                    // Element 1 minus element 0 of the same queue argument; with Arg {3, 10} this
                    // returns 7.
                    return StringUtils.Str2Int(data[1].ToString()) - StringUtils.Str2Int(data[0].ToString());
                }
                else
                {
                    return 0;
                }
            }
        }
        //上限
        public int MaxCount
        {
            get
            {
                // Star 0 or below returns 0 so the Star - 1 index never becomes -1; star 1 reads
                // index 0.
                if (Star <= 0)
                {
                    return 0;
                }
                int data = m_BaseData.maxCount[Star - 1];
                // The config cap is passed through the trap maximum attribute and truncated back
                // to int.
                data = (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(data, AddAttrType.CityDefence_trap_Maxum);
                return data;
            }
        }
        //建造上限
        public int MaxBuildCount
        {
            get
            {
                if (Star <= 0)
                {
                    return 0;
                }
                return m_BaseData.maxBuildCount[Star - 1];
            }
        }
        //增加
        public int AddLineupCount
        {
            get
            {
                if (Star <= 0)
                {
                    return 0;
                }
                int data = m_BaseData.addLineupCount[Star - 1];
                // Config id 1 uses the fence attribute; every other id uses the archer attribute.
                if (m_BaseData.id == 1) //栅栏
                {
                    data = (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(data, AddAttrType.CityDefence_fence_MaxNum);
                }
                else  //箭塔
                {
                    data = (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(data, AddAttrType.CityDefence_archer_Maxum);

                }
                return data;
            }
        }
        
        public CityDefenceData(long sid, int nowCount = 0)
        {
            m_nSid = sid;
            this.count = nowCount;
            // The config is looked up with the same sid that is stored as the key.
            m_BaseData = ConfigManager.Instance.GetConfigFromDic<CityDefenceConfig>(sid);
        }

        public int GetCanBuildingNumber()
        {
            if (Star <= 0)
            {
                return 0;
            }
            // Uses the raw config cap without the attribute adjustment that MaxCount applies, so
            // with maxCount 20 at the current star and Count 15 this returns 5.
            return m_BaseData.maxCount[Star - 1] - Count;
        }
    }
}
