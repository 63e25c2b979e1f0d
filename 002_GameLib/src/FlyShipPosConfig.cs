/*
 * Config row giving a flying ship position and fly type. Pos turns x, y and z into a cached
 * Vector3 shifted by 10000 on x.
 */
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class FlyShipPosConfig : Config
    {
        public readonly float x;
        public readonly float y;
        public readonly float z;
        public readonly int FlyType;

        private Vector3 mPos;

        public Vector3 Pos
        {
            get
            {
                // A zero vector counts as not yet built, so the first read stores (x + 10000, y,
                // z); x = 5 gives 10005. If that result is itself zero (x = -10000, y = z = 0), it
                // is rebuilt on every read.
                if (mPos.Equals(Vector3.zero))
                {
                    mPos = new Vector3(x + 10000, y, z);
                }
                return mPos;
            }
        }
    }
}
