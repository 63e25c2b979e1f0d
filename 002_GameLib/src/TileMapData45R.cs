/*
 * Holds one tile's u, v and sprite id, exposing an int position from MapUtils.UVToInt and a
 * terrain type that is fetched on first use.
 */
using HonorCore;
using UnityEngine;

namespace GameLib
{
    public class TileMapData45R
    {
        public int u;
        public int v;
        public int spriteId;          //地图ID
        private int terrainType=0;
        public int GetPosInt
        {
            get { return MapUtils.UVToInt(u, v); }
        }

        public int TreeainType
        {
            get
            {
                // A value of 0 marks "not fetched yet", so a tile whose terrain type really is 0
                // queries MapModel again on every read.
                if (terrainType == 0)
                {
                    terrainType = MapModel.Instance.GetTerrainForUV(u, v);
                }
                return terrainType;
            }
        }
    }
}
