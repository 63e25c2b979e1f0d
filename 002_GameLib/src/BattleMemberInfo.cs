/*
 * Holds one side of a battle report for display. The Pares methods fill fields from server
 * ErlArray tuples, and each sets one kind of identity: player, city, building, monster or key.
 * GetName and GetLv pick what to show in a fixed order: a non-empty PlayerName first, then the
 * first non-zero id among CitySid, BuildingSid and MonsterSid, and for names CityKey last. Config
 * rows for these ids are fetched on first use and cached, and the cache is never cleared if an id
 * changes.
 */
using HonorCore.Net.Erl;
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    //战斗数据方
    public class BattleMemberInfo
    {
        public string PlayerName;
        public int PlayerLv;
        public string UnionName;
        public string PlayerUID;
        public string Power;//战力
        public int Point;

        public long CitySid;
        public int CityLv;
        /// <summary>
        /// Cached row for CitySid, loaded by GetName the first time it is needed.
        /// </summary>
        MapAreaTownConfig _MapAreaTownConfig;

        public long BuildingSid;
        public int BuildingLv;
        MapBuildingConfig buidingConfig;

        public long MonsterSid;
        MapMonsterConfig MonsterConfig;

        public string CityKey;

        public string GetName
        {
            get
            {
                // Once a branch's id is non-zero, a missing config row gives "" instead of trying
                // later kinds; e.g. CitySid=5 with no row and BuildingSid=7 still returns "".
                if (false == string.IsNullOrEmpty(PlayerName))
                {
                    return PlayerName;
                }
                if (CitySid != 0)
                {
                    if (_MapAreaTownConfig == null)
                    {
                        _MapAreaTownConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(CitySid);
                    }
                    if (_MapAreaTownConfig != null)
                    {
                        return _MapAreaTownConfig.name;
                    }
                }
                else if (BuildingSid != 0)
                {
                    if (buidingConfig == null)
                    {
                        buidingConfig = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(BuildingSid);
                    }

                    if (buidingConfig != null)
                    {
                        return buidingConfig.name;
                    }
                }
                else if (MonsterSid != 0)
                {
                    if (MonsterConfig == null)
                    {
                        MonsterConfig = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(MonsterSid);
                    }

                    if (MonsterConfig != null)
                    {
                        return MonsterConfig.name;
                    }
                }
                else if (!string.IsNullOrEmpty(CityKey))
                {
                    // CityKey is resolved through Lang.get only when no player name and no id is
                    // set.
                    return Lang.get(CityKey);
                }

                return "";
            }
        }
        public int GetLv
        {
            get
            {
                // City and building levels come from parsed fields, but a monster's level needs
                // its config row.
                if (false == string.IsNullOrEmpty(PlayerName))
                {
                    return PlayerLv;
                }
                if (CitySid != 0)
                {
                    return CityLv;
                }
                else if (BuildingSid != 0)
                {
                    return BuildingLv;
                }
                else if (MonsterSid != 0)
                {
                    if (MonsterConfig == null)
                    {
                        MonsterConfig = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(MonsterSid);
                    }

                    if (MonsterConfig != null)
                    {
                        return MonsterConfig.Lv;
                    }
                }

                // Also reached when only CityKey is set, since this getter has no key branch.
                return 0;
            }
        }

        /// <summary>
        /// Expects arr as [uid, name, union, level, [x, y]], with every value read as a string and
        /// then converted.
        /// </summary>
        public void ParesPlayer(ErlArray arr)
        {
            PlayerUID = arr.Value[0].GetValueString();
            PlayerName = arr.Value[1].GetValueString();
            UnionName = arr.Value[2].GetValueString();
            PlayerLv =  StringUtils.Str2Int(arr.Value[3].GetValueString());

            ErlArray posArray = arr.Value[4] as ErlArray;

            int px =  StringUtils.Str2Int(posArray.Value[0].GetValueString());
            int py =  StringUtils.Str2Int(posArray.Value[1].GetValueString());
            // Packs the coordinates into one int; GetPoint turns it back through its string form.
            Point = MapUtils.UVToInt(px, py);
        }
        public bool IsPlayer
        {
            get
            {
                // Tests PlayerUID, while GetName and GetLv test PlayerName.
                return !string.IsNullOrEmpty(PlayerUID);
            }
        }
        public void ParesCity(ErlArray arr)
        {
            CitySid =  StringUtils.Str2Long(arr.Value[0].GetValueString());
            CityLv =  StringUtils.Str2Int(arr.Value[1].GetValueString()); ;
        }
        public void ParesBuilding(ErlArray arr)
        {
            BuildingSid =  StringUtils.Str2Long(arr.Value[0].GetValueString());
            BuildingLv =  StringUtils.Str2Int(arr.Value[1].GetValueString());
        }
        /// <summary>
        /// Only the id is read here; name and level come from MapMonsterConfig.
        /// </summary>
        public void ParesMonster(ErlArray arr)
        {
            MonsterSid =  StringUtils.Str2Long(arr.Value[0].GetValueString());
        }
        public void ParesCityKey(ErlArray arr)
        {
            CityKey = arr.Value[0].GetValueString();
        }

        public Vector2 GetPoint { get { return MapUtils.StrToUV(Point.ToString()); } }
    }
}
