/*
 * Config row placing a guard soldier by soldier id, position and facing angle; Pos builds a
 * Vector3 from the first three pos entries, so pos needs at least three values.
 */
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class NpcGuardConfig : Config
    {
        //对应士兵ID
        public readonly int solderId;
        //看守点位置
        public readonly float[] pos;
        //看守点朝向
        public readonly float rotate;

        public Vector3 Pos
        {
            get { return new Vector3(pos[0], pos[1], pos[2]); }
        }
    }
}
