/*
 * Holds a ship flight type with a counter starting at zero and an initially empty position list.
 */
using System.Collections.Generic;
using UnityEngine;
namespace GameLib
{
    //飞行运动信息
    public class FlyTypeInfo
    {
        public ShipFlyType type;
        public int time;
        public List<Vector3> poslist;
        public FlyTypeInfo(ShipFlyType _type)
        {
            type = _type;
            time = 0;
            poslist = new List<Vector3>();
        }
    }
}
