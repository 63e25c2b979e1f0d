/*
 * Groups the MapArmyData entries of one team into a single march report, with the first entry
 * acting as captain. The captain decides the report's march type, its equality with other reports
 * and its hash, so these members need at least one entry. The constructor supplies that entry, but
 * RemoveMapArmyData can empty the list. Adding accepts only data carrying the captain's TeamUID
 * and replaces an equal entry rather than duplicating it.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 军队信息
    /// </summary>
    public class MapMarchData
    {
        /// <summary>
        /// 队长的那个军情信息
        /// </summary>
        public MapArmyData mCaptainData
        {
            // Returns null when the list is empty.
            get
            {
                if (mMarchList.Count > 0)
                {
                    return mMarchList[0];
                }
                return null;
            }
        }

        private TeamInfo m_TeamInfo;
        public TeamInfo TeamData
        {
            get { return m_TeamInfo; }
            set { m_TeamInfo = value; }
        }

        /// <summary>
        /// 行军移动类型
        /// </summary>
        public MarchType m_MarchType
        {
            get
            {
                // The Sociaty_Armament_March server state takes precedence and gives Common even
                // when IsJieJi is set. Otherwise IsJieJi gives JiJie, and anything else gives
                // Common.
                if (FormationServerState.Sociaty_Armament_March == mCaptainData.ServerState)
                {
                    return MarchType.Common;
                }
                if (mCaptainData.IsJieJi)
                {
                    return MarchType.JiJie;
                }
                return MarchType.Common;
            }
        }

        /// <summary>
        /// 部队军情集
        /// </summary>
        private List<MapArmyData> mMarchList = new List<MapArmyData>();
        public List<MapArmyData> MarchList
        {
            get { return mMarchList; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_armyData"></param>
        public MapMarchData(MapArmyData _armyData)
        {
            mMarchList.Clear();
            mMarchList.Add(_armyData);
        }

        /// <summary>
        /// 添加军情战报
        /// </summary>
        /// <param name="_armyData"></param>
        /// <returns></returns>
        public bool AddMapArmyData(MapArmyData _armyData)
        {
            // Data from another team is refused with false, and the caller then tries other
            // reports or creates a new one.
            if (_armyData.TeamUID.Equals(mCaptainData.TeamUID) == false)
                return false;
            // An entry equal to the new one is overwritten in place and keeps its position, so the
            // captain stays first.
            var index = mMarchList.FindIndex(v => v.Equals(_armyData));
            if (index == -1)
            {
                mMarchList.Add(_armyData);
            }
            else
            {
                mMarchList[index] = _armyData;
            }
            return true;
        }

        /// <summary>
        /// 删除军情战报
        /// </summary>
        /// <param name="_armyData"></param>
        /// <returns></returns>
        public bool RemoveMapArmyData(MapArmyData _armyData)
        {
            return mMarchList.Remove(_armyData);
        }

        /// <summary>
        /// 判断是否包含军情战报
        /// </summary>
        /// <param name="_armyData"></param>
        /// <returns></returns>
        public bool ContainMapArmyData(MapArmyData _armyData)
        {
            MapArmyData value = mMarchList.Find(v => v.Equals(_armyData));
            return value != null;
        }

        /// <summary>
        /// 更新军情战报
        /// </summary>
        /// <param name="_armyData"></param>
        /// <returns></returns>
        public bool UpdataMapArmyData(MapArmyData _armyData)
        {
            // Works like AddMapArmyData but never appends and skips the TeamUID check; returns
            // false when no equal entry exists.
            var index = mMarchList.FindIndex(v => v.Equals(_armyData));
            if (index == -1)
            {
                return false;
            }
            else
            {
                mMarchList[index] = _armyData;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Requires the exact same runtime type, so a subclass instance never equals a
            // base-class instance.
            if (obj.GetType().Equals(this.GetType()) == false)
            {
                return false;
            }
            MapMarchData item = null;
            item = (MapMarchData)obj;
            // Two reports are equal when their captains are equal and they resolve to the same
            // march type; other members are not compared.
            return this.mCaptainData.Equals(item.mCaptainData) && this.m_MarchType == item.m_MarchType;
        }

        public override int GetHashCode()
        {
            // Sums the hash codes of the captain's start and end positions.
            return this.mCaptainData.startPos.GetHashCode() + this.mCaptainData.endPos.GetHashCode();
        }
    }
}
