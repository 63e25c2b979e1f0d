/*
 * Config row for a patrolling soldier. Its PosList property turns the raw posArr rows into a
 * cached list of Vector3 points.
 */
using System.Collections.Generic;
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class NpcPatrolConfig : Config
    {
        //士兵ID
        public readonly int solderId;
        //巡逻点选中点所需述信
        public readonly int needTime;
        //巡逻类型
        public readonly int typeId;
        //时间间隔
        public readonly float timeInterval;
        //位移点的坐标X/Y/Z/称号时间(不包括循环坐标轨迹的时间)
        public readonly float[][] posArr;
        //保存的位置数量
        public readonly int solderNum;
        // 位置坐标
        private List<Vector3> mPosList;

        public List<Vector3> PosList
        {
            get
            {
                // Built on first use and reused after that. An empty cached list counts as
                // unbuilt, so an empty posArr rebuilds the list on every read. Only the first
                // three entries of each row are read.
                if (mPosList == null || mPosList.Count == 0)
                {
                    mPosList = new List<Vector3>();
                    for (int i = 0; i < posArr.Length; i++)
                    {
                        // Each point's x is moved by 10000, e.g. a row {5, 0, 12} becomes (10005,
                        // 0, 12); y and z are copied unchanged.
                        Vector3 pos = new Vector3(posArr[i][0] + 10000, posArr[i][1], posArr[i][2]);
                        mPosList.Add(pos);
                    }
                }

                return mPosList;
            }
        }
    }
}
