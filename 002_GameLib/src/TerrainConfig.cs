/*
 * Builds tile resource paths under tileResPath. The quad-tile variants look up the sprite's
 * TileMapDataConfig in MapModel.Instance.TileMapDataConfigDic and add MapUtils.GetTerrainStr(id),
 * using this row's own id. Each method returns a new StringBuilder, so callers can keep appending
 * without affecting other results.
 */
using System.Text;

using UnityEngine;
namespace GameLib
{
    /// <summary>
    /// 地图类型列表
    /// </summary>
    public class TerrainConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 地图规划表路径
        /// </summary>
        public readonly string mapPlanPath;

        /// <summary>
        /// 瓦片地图资源路径
        /// </summary>
        public readonly string tileResPath;

        /// <summary>
        /// 战斗场景天空图片路劲
        /// </summary>
        public readonly string goToBattleSkyPath;

        public StringBuilder GetImagePathByType(string _path)
        {
            // Returns tileResPath + "/" + _path, so "Tiles" and "grass" give "Tiles/grass".
            return new StringBuilder(tileResPath).Append("/").Append(_path);
        }

        public StringBuilder GetQuadImagePathByShowSpriteId(long showSpriteId)
        {
            StringBuilder path = new StringBuilder();
            path.Append(tileResPath).Append("/").Append("quadTile");
            // An unknown showSpriteId raises no error and leaves only tileResPath/quadTile. A
            // known one appends /name/<terrain>_name, where name is showSpriteName.
            if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(showSpriteId))
            {
                TileMapDataConfig tileMapDataConfig = MapModel.Instance.TileMapDataConfigDic[showSpriteId];
                path.Append("/").Append(tileMapDataConfig.showSpriteName).Append("/").Append(MapUtils.GetTerrainStr(id)).Append("_").Append(tileMapDataConfig.showSpriteName);
            }
            return path;
        }

        public StringBuilder GetQuadImageMatPathByShowSpriteId(long showSpriteId, string specialStateDis = "")
        {
            StringBuilder path = new StringBuilder();
            path.Append(tileResPath).Append("/").Append("quadTile");
            if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(showSpriteId))
            {
                TileMapDataConfig tileMapDataConfig = MapModel.Instance.TileMapDataConfigDic[showSpriteId];
                // Builds the same path as the image version, then appends "Mat" and
                // specialStateDis, which defaults to an empty string.
                path.Append("/").Append(tileMapDataConfig.showSpriteName).Append("/").Append(MapUtils.GetTerrainStr(id)).Append("_").Append(tileMapDataConfig.showSpriteName).Append("Mat").Append(specialStateDis);
            }
            return path;
        }
    }
}
