/*
 * Tracks a map building's level, its built tiles and its donated build value, and turns that value
 * into a build count and progress figures using the needNumber cost table in MapBuildingConfig.
 * GetCanBuildNum and GetCurrValue both spend currDonateValue on successive costs, starting at the
 * current built count. GetCurrMaxValue and GetCurrValue stop at the cap that SociatySystemModel
 * gives for this building sid.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 自动建筑数据，包含当前等级
    /// </summary>
    [System.Obsolete]
    public class MapBuildingData 
    {
        /// <summary>
        /// 建筑ID
        /// </summary>
        public readonly int bsid;
        /// <summary>
        /// 城镇ID
        /// </summary>
        public readonly int tsid;

        public int BuildingIndex;
        MapBuildingConfig config;
        public List<MapTileBuildingData> MapBuildList;
        public int Lv;
        public int currDonateValue;
        public MapBuildingData(int _sid,int _townsid = 0)
        {
            bsid = _sid;
            tsid = _townsid;
            // Config is loaded lazily on first use here, so bsid must be assigned before this
            // line.
            Lv = Config.GetDefaultLv(TileDataType.none);
            MapBuildList = new List<MapTileBuildingData>();
        } 

        public MapBuildingConfig Config
        {
            get
            {
                return config?? (config = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(bsid));
            }
        }

        public MiniMapTownData GetTownData()
        {
            // Uses the dictionary indexer, so tsid must be a key in TownDataS.
            return MapTownModel.Instance.TownDataS[tsid];
        }

        /// <summary>
        /// 当前已经建造的数量
        /// </summary>
        public int currBuildNum
        {
            get { return MapBuildList.Count; }
        }

        /// <summary>
        /// 根据 建造的消耗，所有建造经验，返回可建造的数量
        /// </summary>
        /// <returns></returns>
        public int GetCanBuildNum()
        {
            int num = currBuildNum;

            int tmpAllDonate = currDonateValue;
            int cost = GetNeedNumByIndex(num);
            // Spends the donation on successive build costs with no cap. E.g. with 1 built, a
            // donation of 250 and needNumber {100,100,200}: index 1 costs 100 (num 2, 150 left),
            // index 2 costs 200, so the loop stops and returns 2.
            while (tmpAllDonate>=cost)
            {
                num++;
                tmpAllDonate -= cost;
                cost = GetNeedNumByIndex(num);
            }
            return num;
        }
        public int GetNeedNumByIndex(int num)
        {
      
            // Indexes past the table reuse the last cost.
            num = Mathf.Clamp(num, 0, Config.needNumber.Length - 1);
            return Config.needNumber[num];
        }
        /// <summary>
        /// 根据 已经建造的数量，返回这个建造这个数量需要的 建造量
        /// </summary>
        /// <returns></returns>
        public int GetCurrMaxValue()
        {
            // Returns 0 once the affordable count reaches the cap; otherwise returns the cost of
            // the next build.
            int num = GetCanBuildNum();
            //已经达到这个最大值了，就不显示进度条
            if (num>=GetBuildMaxNum())
            {
                return 0;
            }
            return GetNeedNumByIndex(num);
        }
        /// <summary>
        /// 当前进度
        /// </summary>
        /// <returns></returns>
        public int GetCurrValue()
        {
            int num = currBuildNum;
            int tmpAllDonate = currDonateValue;
            int cost = GetNeedNumByIndex(num);
            int maxNum = GetBuildMaxNum();
            while (tmpAllDonate >= cost)
            {
                num++;
                tmpAllDonate -= cost;
                // Unlike GetCanBuildNum, this stops at the cap and returns the leftover donation;
                // in the example above with a cap of 5, the result is 150.
                if (num == maxNum)
                {
                    break;
                }
                cost = GetNeedNumByIndex(num);
            }
            return tmpAllDonate;
        }

        /// <summary>
        /// 最大建筑数
        /// </summary>
        /// <returns></returns>
        public int GetBuildMaxNum()
        {
            return SociatySystemModel.Inst.MySociatyData.GetCurrLvCanBuildNumBySid(bsid);
        }



    }
}
