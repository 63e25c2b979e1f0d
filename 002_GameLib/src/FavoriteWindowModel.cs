/*
 * Holds the shared list of favorite map positions and opens the windows that use it. Inst is a
 * lazily created singleton that Dispose clears. GetNetInfo asks MapNet for the favorites once and
 * then relies on isInit. OpenFavoritePanel waits on GetNetInfo before opening FavoriteWindow with
 * the map view as its start argument. FavoriteMapPosData is one saved position, with helpers that
 * turn its u, v into the map's packed key or tile data.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.Asset;

namespace GameLib
{
    public class FavoriteWindowModel : ModelBase
    {
        static FavoriteWindowModel instance;
        public static FavoriteWindowModel Inst
        {
            get
            {
                if (instance == null) { instance = new FavoriteWindowModel(); }
                return instance;
            }
        }

        public bool isInit = false;

        List<FavoriteMapPosData> dataList;

        public List<FavoriteMapPosData> FavoriteDataList
        {
            set { dataList = value; }

            get
            {
                // Never returns null: a missing list is replaced by an empty one on read.
                if (null == dataList)
                {
                    dataList = new List<FavoriteMapPosData>();
                }

                return dataList;
            }
        }

        /// <summary>
        /// Returns the type of the first entry at (u, v), or FavoriteType.Null when nothing
        /// matches.
        /// </summary>
        public FavoriteType PosInFavorite(int u, int v)
        {
            FavoriteMapPosData _data = FavoriteDataList.Find(x =>
            {
                return x != null && x.u == u && x.v == v;
            });

            if (_data != null) { return _data.fType; }

            return FavoriteType.Null;
        }

        public void OpenFavoritePanel(MapTileView mapView)
        {
            GetNetInfo(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FavoriteWindow, ELoadType.Default, mapView);
            });
        }

        public void GetNetInfo(CallBack callback = null)
        {
            // After the first reply, each call runs callback at once without sending a request.
            if (isInit)
            {
                if (callback != null) { callback(); }
                return;
            }
            GameNetBase.getNet<MapNet>().GetFavoriteInfo(() =>
            {
                isInit = true;
                if (callback != null) { callback(); }
            });
        }

        public void OpenCollectePanel(int u, int v, TileMapData45R info, MapTileView mapview)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CollectWindow, ELoadType.Default, u, v, info, mapview);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The next Inst read builds a fresh model, with isInit false and no list.
            instance = null;
        }
    }

    public class FavoriteMapPosData
    {
        public FavoriteType fType;
        public int u;
        public int v;
        public long info;
        public string name;
        public int posType;
        public int posLv;

        public int GetPosInt
        {
            // This packed position is the key string sent in delete and rename requests.
            get { return MapUtils.UVToInt(u, v); }
        }
        public MapTileData GetPosInfo
        {
            get { return MapModel.Instance.GetMapTileData(GetPosInt, true); }
        }
        public MapTileData TileData
        {
            get
            {
                // Builds a new MapTileData on each read and casts info to int.
                return MapTileData.Create(u, v, posType, (int)info);
            }
        }
    }

}
