/*
 * Renders a single map tile from configuration. TileShowInfo picks a SpriteRenderer, a
 * QuadAtlasSprite or a textured MeshRenderer child according to the config's show type and the
 * view's zoom type, then positions and sorts that child, or hides it when the tile has nothing to
 * draw. InitTile and InitBackSprite are the entry points: they store the map view and config that
 * the Draw methods read, so those must be set before any Draw call. Quad-texture materials load
 * asynchronously, and mAsyscMatName lets only the latest request apply. DiamondMapping separately
 * converts points between a square grid and a rotated diamond layout using one matrix and its
 * inverse.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorFore;
using HonorCore;
namespace GameLib
{
	/// <summary>
	/// Builds a single matrix that rotates a point 45 degrees and then scales x and y by the tile
	/// size times √2/2. For a tile of (2, 1), the point (1, 0) rotates to about (0.707, 0.707) and
	/// is then scaled to (1, 0.5).
	/// </summary>
	public class DiamondMapping
	{
		private readonly Vector2 _diamondTile;
		private Matrix4x4 _transformMatrix;

		public DiamondMapping (Vector2 diamondTile)
		{
			_diamondTile = diamondTile;

			float sqrt = (float)System.Math.Sqrt(2);
			Matrix4x4 trans = Matrix4x4.identity;
			trans.m00 = _diamondTile.x * sqrt / 2;
			trans.m11 = _diamondTile.y * sqrt / 2;
            Matrix4x4 rot = Matrix4x4.TRS (Vector3.zero, Quaternion.Euler (0, 0, 45), Vector3.one);
			
			// On a column vector the right-hand factor applies first, so rot runs before trans;
			// swapping the factors would scale before rotating and produce a different shape.
			_transformMatrix = trans * rot;
		}

		public Vector2 DiamondTile {
			get {
				return _diamondTile;
			}
		}

		public Vector2 DiamondToQuad(Vector2 coord)
        {
			Vector4 point = new Vector4 (coord.x, coord.y, 0, 1);
			// Uses the inverse of the same matrix, so DiamondToQuad undoes QuadToDiamond; the
			// inverse is computed again on every call.
			point = _transformMatrix.inverse * point;
			return new Vector2 (point.x, point.y);
		}

		public Vector2 QuadToDiamond(Vector2 coord)
        {
			Vector4 point = new Vector4 (coord.x, coord.y, 0, 1);
			point = _transformMatrix * point;
			return new Vector2 (point.x, point.y);
		}
	}

	/// <summary>
	/// tile的数据
	/// </summary>
	public class TileDataInfo:HonorFore.App.MonoSwitch
	{
		public int u;
		public int v;
		public int spriteId;      //地图数据ID
	}

    public class TileShowInfo:TileDataInfo
    {
        /// <summary>
        /// Must be set before InitTile. Normal draws every drawable tile, while UIShow hides tiles
        /// for which TileMapData.IsShowUIIcon is true.
        /// </summary>
        public TileMapZoomType _showType;//地图显示类型
        Transform mTran;
        /// <summary>
        /// Set by InitTile, InitBackSprite or DrawTile2 and read by the Draw methods; DrawTile2 may
        /// leave it null.
        /// </summary>
        TileMapDataConfig mConfig;  //配表数据

        SpriteRenderer spriteRenderTile;            //图片资源
        private string mQuadTextureAssetName; //四边形贴图
        /// <summary>
        /// 图片渲染资源(Tile)
        /// </summary>
        public SpriteRenderer SpriteRenderTile
        {
            get
            {
                return spriteRenderTile;
            }
        }

        /// <summary>
        /// 地图背景图
        /// </summary>
        SpriteRenderer spriteRenderBg;

        private QuadAtlasSprite quadAtlasSprite;
        /// <summary>
        /// 四边形的Sprite贴图
        /// </summary>
        public QuadAtlasSprite QuadAtlasSprite
        {
            get
            {
                return quadAtlasSprite;
            }
        }

        private MeshRenderer quadTextureRender;
        /// <summary>
        /// 四边形贴图
        /// </summary>
        public MeshRenderer QuadTextureRender
        {
            get
            {
                return quadTextureRender;
            }
        }
        /// <summary>
        /// 取显示内容Tran
        /// </summary>
        /// <value>The show tile.</value>
        public Transform ShowTile
        {
            get
            {
                // Returns the first child, in child order, whose own active flag is set, or the
                // tile's own transform when no child is active, so the result is never null once
                // OnAwake has run.
                int count=mTran.childCount;
                for(int i=0;i<count;i++)
                {
                    Transform tran = mTran.GetChild(i);
                    if(tran.gameObject.activeSelf)
                        return tran;
                }
                return mTran;
            }
        }
        public TileMap2DView45R mapView;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            // The four child names are fixed. If one is missing, Find returns null and the
            // GetComponent call on it throws, so the prefab must contain all four.
            spriteRenderTile = mTran.Find("tile#").GetComponent<SpriteRenderer>();
            spriteRenderBg = mTran.Find("tilebg#").GetComponent<SpriteRenderer>();
            quadAtlasSprite = mTran.Find("quadSprite#").GetComponent<QuadAtlasSprite>();
            quadTextureRender = mTran.Find("quadTexture#").GetComponent<MeshRenderer>();
        }

        public void SetActive(bool _state)
        {
            // Toggles the sprite, background and quad-texture children but not the quad atlas
            // child, whose visibility the quad draw methods set themselves.
            spriteRenderTile.gameObject.SetActive(_state);
            spriteRenderBg.gameObject.SetActive(_state);
            quadTextureRender.gameObject.SetActive(_state);
        }

        bool isInit;
        /// <summary>
        /// 地图TileMap数据初始化
        /// </summary>
        public bool InitTile(int _spriteId, TileMap2DView45R _mapView)
        {
            spriteId = _spriteId;
            this.mapView = _mapView;
            // A spriteId of 0 is treated as nothing to draw. The children are hidden, and Cache
            // empties mAsyscMatName so that a load still pending for this object is ignored when
            // it finishes.
            if (_spriteId == 0)
            {
                SetActive(false);
                Cache();
                return false;
            }

            //绘制TileMap图片
            if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(_spriteId))
            {
                mConfig = MapModel.Instance.TileMapDataConfigDic[_spriteId];
                isInit = true;
                // Dispatches on two axes: the config's show type chooses the Draw method, and in
                // UIShow mode ids flagged by IsShowUIIcon are hidden instead of drawn. A zoom type
                // other than Normal or UIShow reaches the break and ends in the final return
                // false.
                switch (mConfig.showType)
                {
                    case TileShowType.SpriteRender:
                        switch (_showType)
                        {
                            case TileMapZoomType.Normal:
                                return DrawTile();
                            case TileMapZoomType.UIShow:
                                if (!TileMapData.IsShowUIIcon(spriteId))
                                {
                                    return DrawTile();
                                }
                                else
                                {
                                    SetActive(false);
                                    return false;
                                }
                        }
                        break;
                    case TileShowType.QuadAtlasSprite:
                        switch (_showType)
                        {
                            case TileMapZoomType.Normal:
                                // Only the Normal path re-enables the QuadAtlasSprite component;
                                // the UIShow path draws with its enabled state left unchanged.
                                quadAtlasSprite.enabled = true;
                                return DrawQuadTile();
                            case TileMapZoomType.UIShow:
                                if (!TileMapData.IsShowUIIcon(spriteId))
                                {
                                    return DrawQuadTile();
                                }
                                else
                                {
                                    SetActive(false);
                                    return false;
                                }
                        }
                        break;
                    case TileShowType.QuadTexture:
                        switch (_showType)
                        {
                            case TileMapZoomType.Normal:
                                return DrawQuadTextureTile();
                            case TileMapZoomType.UIShow:
                                if (!TileMapData.IsShowUIIcon(spriteId))
                                {
                                    return DrawQuadTextureTile();
                                }
                                else
                                {
                                    SetActive(false);
                                    return false;
                                }
                        }
                        break;
                }
            }
            return false;

        }

        /// <summary>
        /// 初始化背景数据
        /// </summary>
        public bool InitBackSprite(int _backSpriteId, TileMap2DView45R _mapView)
        {
            this.mapView = _mapView;
            if (MapModel.Instance.TileMapDataConfigDic.ContainsKey(_backSpriteId))
            {
                mConfig = MapModel.Instance.TileMapDataConfigDic[_backSpriteId];
                Vector3 scale = Vector3.one;
                // Ids 20 to 29 get a uniform random scale. The generator is reseeded before each
                // use from u + v + MapBackRandomSeed (for example 3 + 4 + 100 = 107), so the size
                // follows the position sum rather than how many tiles were drawn earlier.
                if (_backSpriteId >= 20 && _backSpriteId <= 29)
                {
                    mapView.TileSizeRandom.setSeed(u + v + mapView.MapBackRandomSeed);
                    float size = mapView.TileSizeRandom.randomValue(mapView.MapBackMinSize, mapView.MapBackMaxSize);
                    scale = new Vector3(size, size, size);
                }
                // Unlike InitTile, this sets neither spriteId nor isInit, and a QuadTexture config
                // falls through to return false with nothing drawn.
                switch (mConfig.showType)
                {
                    case TileShowType.SpriteRender:
                        return DrawBackSprite(_backSpriteId, scale);
                    case TileShowType.QuadAtlasSprite:
                        return DrawQuadBackSprite(_backSpriteId, scale);
                }
            }
            return false;
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        public bool DrawBackSprite(int _backSpriteId, Vector3 _scale)
        {
            // An id of 0 hides only the background child.
            if (_backSpriteId == 0)
            {
                spriteRenderBg.gameObject.SetActive(false);
                return false;
            }

            int sorting = 1;
            // An id that passes IsShu2Point is drawn only when every cell from GetPointArea(u -
            // 10, v - 10, size) has spriteId 0, has no MapTileData and is not
            // MapModel.Instance.myCityMapPos. If any cell fails, the background is hidden.
            if (TileMapData.IsShu2Point(_backSpriteId))
            {
                int size = TileMapData.GetDataSpriteSize(_backSpriteId);
                int minU = u - 10;
                int maxU = v - 10;
                List<Vector2> VoList = MapUtils.GetPointArea(minU, maxU, size);
                for (int i = 0; i < VoList.Count; i++)
                {
                    Vector2 cell = VoList[i];
                    TileMapData45R tileData = MapModel.Instance.FindTileMapData((int)cell.x, (int)cell.y);
                    MapTileData mapTileData = MapModel.Instance.GetMapTileData(MapUtils.UVToInt(cell));
                    if ((tileData.spriteId != 0) || (mapTileData != null) || (cell == MapModel.Instance.myCityMapPos))
                    {
                        spriteRenderBg.gameObject.SetActive(false);
                        return false;
                    }
                }
                // Area backgrounds take their order from GetSorting, and all others keep the fixed
                // order 1.
                sorting = TileMapData.GetSorting(u, v);
            }
            spriteRenderBg.sortingOrder = sorting;
            //地形ID
            int terrainType = MapModel.Instance.GetTerrainForUV(u, v);
            //取资源名
            string spriteName = TileMapData.GetDataSpriteNameByTerrainType(mConfig, _backSpriteId, terrainType);
            // The sprite name depends on the config, the id and the terrain type together, so one
            // id can show different art on different terrain.
            spriteRenderBg.sprite = mapView.getSpriteInCache(spriteName);
            spriteRenderBg.material = mapView.getSpriteMatInCache(spriteName);
            spriteRenderBg.color = new Color(1f, 1f, 1f, 1f);
            spriteRenderBg.transform.localPosition = Vector3.zero + mConfig.OffsetPos;
            spriteRenderBg.gameObject.SetActive(true);
            spriteRenderBg.transform.localScale = _scale;
            // A missing sprite is only logged; the method still returns true and leaves the child
            // active.
            if (spriteRenderBg.sprite == null)
            {
                Log.Warning("err:" + _backSpriteId + " " + spriteName);
            }
            return true;
        }

        /// <summary>
        /// 四边形的显示方式
        /// </summary>
        public bool DrawQuadBackSprite(int _backSpriteId, Vector3 _scale)
        {
            // The child is activated before the id check and deactivated straight away when the id
            // is 0, so it ends up hidden in that case.
            quadAtlasSprite.gameObject.SetActive(true);

            if (_backSpriteId == 0)
            {
                quadAtlasSprite.gameObject.SetActive(false);
                return false;
            }

            int terrainType = MapModel.Instance.GetTerrainForUV(u, v);
            string spriteName = TileMapData.GetDataSpriteNameByTerrainType(mConfig, _backSpriteId, terrainType);
            TerrainConfig terrainConfig = MapModel.Instance.TerrainConfigDic[terrainType];
            // The atlas is requested from the terrain config's paths before the area check, so it
            // is requested even when the background ends up hidden.
            mapView.AssetManager.LoadQuadAtlasAsset(
                terrainConfig.GetImagePathByType(mConfig.materiarPath).ToString(),
                terrainConfig.GetImagePathByType(mConfig.jsonDataPath).ToString()
                );

            int sorting = 1;
            if (TileMapData.IsShu2Point(_backSpriteId))
            {
                int size = TileMapData.GetDataSpriteSize(_backSpriteId);
                int minU = u - 10;
                int minV = v - 10;
                List<Vector2> VoList = MapUtils.GetPointArea(minU, minV, size);
                for (int i = 0; i < VoList.Count; i++)
                {
                    Vector2 cell = VoList[i];
                    TileMapData45R tileData = MapModel.Instance.FindTileMapData((int)cell.x, (int)cell.y);
                    MapTileData mapTileData = MapModel.Instance.GetMapTileData(MapUtils.UVToInt(cell));
                    if ((tileData.spriteId != 0) || (mapTileData != null) || (cell == MapModel.Instance.myCityMapPos))
                    {
                        // A blocked area here hides the whole tile GameObject, whereas
                        // DrawBackSprite hides only its background child.
                        gameObject.SetActive(false);
                        return false;
                    }
                }
                sorting = TileMapData.GetSorting(u, v);
            }
            quadAtlasSprite.material = mapView.getSpriteMatInCache(spriteName);
            quadAtlasSprite.jsonData = mapView.getSpriteTextAssetInCache(spriteName);
            quadAtlasSprite.spriteName = spriteName;

            quadAtlasSprite.gameObject.SetActive(true);
            //设置大小
            quadAtlasSprite.Init(mapView.DefaultSpritePixelsPerUnit, sorting);
            quadAtlasSprite.transform.localScale = _scale;
            return true;
        }

        public void Cache()
        {
            // Emptying mAsyscMatName makes both async material callbacks return without changes,
            // which cancels in effect any load still in flight for this tile.
            isInit = false;
            mAsyscMatName = string.Empty;
        }
        /// <summary>
        /// 四边形的显示方式
        /// </summary>
        public bool DrawQuadTile()
        {
            // The same four exclusions appear in all three tile draw methods: an id for which
            // IsNonePoint, IsMonstor, IsMapBuilding or IsShu2Point is true is never drawn as a
            // tile.
            bool isShow =
                !TileMapData.IsNonePoint(spriteId) &&
                !TileMapData.IsMonstor(spriteId) &&
                !TileMapData.IsMapBuilding(spriteId) &&
                !TileMapData.IsShu2Point(spriteId);

            if (isShow)
            {
                //地形ID
                int terrainType = MapModel.Instance.GetTerrainForUV(u, v);
                //取资源名
                string spriteName = TileMapData.GetDataSpriteNameByTerrainType(mConfig, spriteId, terrainType);
                //图集名
                TerrainConfig terrainConfig = MapModel.Instance.TerrainConfigDic[terrainType];
                mapView.AssetManager.LoadQuadAtlasAsset(
                    terrainConfig.GetImagePathByType(mConfig.materiarPath).ToString(),
                    terrainConfig.GetImagePathByType(mConfig.jsonDataPath).ToString()
                    );

                quadAtlasSprite.material = mapView.getSpriteMatInCache(spriteName);
                quadAtlasSprite.jsonData=mapView.getSpriteTextAssetInCache(spriteName);
                quadAtlasSprite.spriteName = spriteName;

                int aresSize = mConfig.GetAreaSize();
                Vector3 offset = Vector3.zero;
                // Multi-cell tiles are raised by half a tile height times (√area − 1). With
                // tileSize.y = 1, an area of 4 gives 0.5 × 1 = 0.5 and an area of 9 gives 0.5 × 2
                // = 1. Areas below 4 are not raised.
                if (aresSize >= 4)
                {
                    offset.y += mapView.tileSize.y / 2 * (Mathf.Sqrt(aresSize) - 1);
                }

                offset+=mConfig.OffsetPos;
                quadAtlasSprite.transform.localPosition = offset;

                quadAtlasSprite.gameObject.SetActive(true);
                //设置大小
                quadAtlasSprite.Init(mapView.DefaultSpritePixelsPerUnit,TileMapData.GetSorting(u, v));

                return true;
            }
            else
            {
                // The not-shown branch hides the sprite-renderer child, and the quad atlas child
                // keeps its previous state.
                spriteRenderTile.gameObject.SetActive(false);
                return false;
            }
        }

        /// <summary>
        /// Holds the most recently requested material path. Callbacks compare against it so that an
        /// earlier, slower load cannot overwrite a newer one.
        /// </summary>
        string mAsyscMatName = string.Empty;

        public bool DrawQuadTextureTile()
        {

            bool isShow =
                !TileMapData.IsNonePoint(spriteId) &&
                !TileMapData.IsMonstor(spriteId) &&
                !TileMapData.IsMapBuilding(spriteId) &&
                !TileMapData.IsShu2Point(spriteId);

            if (isShow)
            {
                //地形ID
                int terrainType = MapModel.Instance.GetTerrainForUV(u, v);
                // Unlike the other draw methods, the look comes from a material path keyed by
                // sprite id and terrain type, not from the config's sprite name.
                string matPath =TileMapData.GetDataSpriteQuadMatByTerrainType(spriteId, (TerrainType)terrainType);
               
                // An empty path returns false without hiding anything or cancelling an earlier
                // pending load.
                if(matPath==string.Empty)
                {
                    return false;
                }
                else
                {
                    mAsyscMatName=matPath;
                    // The true returned below only means the load was requested. The renderer is
                    // positioned, scaled and shown only inside this callback, and it is left
                    // untouched if the result is null, is not a Material, or its path has since
                    // been replaced.
                    AorLoadObj(matPath, (obj) =>
                   {
                       if(obj==null)
                       {
                           return;
                       }
                       else
                       {
                           if(mAsyscMatName==string.Empty||mAsyscMatName!=matPath)
                               return;
                           else
                           {
                                Material mat = obj as Material;
                                if(mat==null)
                                return;

                               int aresSize = mConfig.GetAreaSize();
                               Vector3 offset = Vector3.zero;
                               float y = mapView.tileSize.y / 2 * (Mathf.Sqrt(aresSize) - 1);
                               if (aresSize >= 4)
                               {
                                   offset.y += y ;
                               }
                               int sort = TileMapData.GetSorting(u, v);
                               offset+=mConfig.OffsetPos;
                               quadTextureRender.transform.localPosition=offset;
                               quadTextureRender.material = mat;
                               // Sizes the quad from the texture's pixel size: x and y are width
                               // and height over DefaultSpritePixelsPerUnit, and z uses the
                               // average of the two.
                               quadTextureRender.transform.localScale = new Vector3(mat.mainTexture.width / mapView.DefaultSpritePixelsPerUnit, mat.mainTexture.height / mapView.DefaultSpritePixelsPerUnit, (mat.mainTexture.height + mat.mainTexture.width) / 2f / mapView.DefaultSpritePixelsPerUnit);
                               quadTextureRender.sortingOrder = sort;
                               quadTextureRender.gameObject.SetActive(true);
                           }
                       }
                   });
                   return true;
                }


            }
            else
            {
                // The not-shown branch hides the sprite-renderer child, not the quad-texture
                // child.
                spriteRenderTile.gameObject.SetActive(false);
                return false;
            }
        }

        /// <summary>
        /// 显示
        /// </summary>
        public bool DrawTile()
        {
            bool isShow =
                !TileMapData.IsNonePoint(spriteId) &&
                !TileMapData.IsMonstor(spriteId) &&
                !TileMapData.IsMapBuilding(spriteId) &&
                !TileMapData.IsShu2Point(spriteId);

            if (isShow)
            {
                // Applies the same multi-cell lift as DrawQuadTile, before the config offset is
                // added.
                int aresSize = mConfig.GetAreaSize();
                Vector3 offset = Vector3.zero;
                if (aresSize >= 4)
                {
                    offset.y += mapView.tileSize.y / 2 * (Mathf.Sqrt(aresSize) - 1);
                }
                
                offset+=mConfig.OffsetPos;
                spriteRenderTile.transform.localPosition = offset;

                spriteRenderTile.sortingOrder = TileMapData.GetSorting(u, v);

                // The first matching bound wins, so a tile with u ≤ 10 and v ≥ 1010 gets only the
                // first shift. This id is then forced to sorting order 4, which is above the 3
                // given to water tiles.
                if (spriteId == 249)//8条小河交接的不规则出不带
                {
                    if (u <= 10)
                    {
                        spriteRenderTile.transform.localPosition += new Vector3(-1f, 0.25f, 0);
                    }
                    else if (v <= 10)
                    {
                        spriteRenderTile.transform.localPosition += new Vector3(-0.3f, 0.0f, 0);
                    }
                    else if (v >= 1010)
                    {
                        spriteRenderTile.transform.localPosition += new Vector3(0.55f, 0.2f, 0);
                    }
                    else if (u >= 1010)
                    {
                        spriteRenderTile.transform.localPosition += new Vector3(1f, 0.25f, 0);
                    }
                    spriteRenderTile.sortingOrder = 4;
                }
                else if (TileMapData.IsWaterPoint(spriteId))
                {
                    spriteRenderTile.sortingOrder = 3;
                }

                int terrainType = MapModel.Instance.GetTerrainForUV(u, v);
                //取资源名
                string spriteName = TileMapData.GetDataSpriteNameByTerrainType(mConfig, spriteId, terrainType);
                spriteRenderTile.sprite = mapView.getSpriteInCache(spriteName);
                spriteRenderTile.material = mapView.getSpriteMatInCache(spriteName);
                spriteRenderTile.color = new Color(1f, 1f, 1f, 1f); ;

                if (spriteRenderTile.sprite == null)
                {
                    Log.Warning("err:" + spriteId + " " + spriteName);
                }

            }
            else
            {
                // Hidden tiles also lose their sprite and material and get a fully transparent
                // color, so SetActive(true) later does not show stale art.
                spriteRenderTile.sprite = null;
                spriteRenderTile.material = null;
                spriteRenderTile.color = new Color(0f, 0f, 0f,0);
            }
            // The child's visibility always matches the returned flag.
            spriteRenderTile.gameObject.SetActive(isShow);
            return isShow;
        }
        /// <summary>
        /// 直接用上层显示
        /// </summary>
        public void DrawTile2(string matPath,TileMap2DView45R _mapView,int order=3000,TileMapDataConfig _config=null)
        {

            // Bypasses spriteId and the config lookup. The caller supplies the material path, the
            // view, the sorting order (3000 by default) and an optional config that is used only
            // for its offset.
            mapView = _mapView;
            mConfig = _config;
            DrawQuadTextureBySpriteName(matPath, order);

        }
        /// <summary>
        /// 四边形贴图
        /// </summary>
        void DrawQuadTextureBySpriteName(string mathPath, int _order)
        {
            // A null or empty path returns before mAsyscMatName changes, so an earlier pending
            // load can still apply.
            if (string.IsNullOrEmpty(mathPath))
            {
                return;
            }

            mAsyscMatName = mathPath;
            base.AorLoadObj(mathPath, (obj) =>
            {
                if(obj==null)
                {
                    return;
                }
                else
                {
                    if (mAsyscMatName == string.Empty || mAsyscMatName != mathPath)
                        return;
                    else
                    {  
                        Material mat = obj as Material;
                        if(mat==null)
                        return;

                        // There is no multi-cell lift here; the only offset is the config's, and
                        // only when a config was passed.
                        Vector3 offset = Vector3.zero;
                        if (mConfig != null)
                        {
                            offset += mConfig.OffsetPos;
                        }
                        quadTextureRender.transform.localPosition = offset;

                        quadTextureRender.material = mat;
                        quadTextureRender.transform.localScale = new Vector3(mat.mainTexture.width / mapView.DefaultSpritePixelsPerUnit, mat.mainTexture.height / mapView.DefaultSpritePixelsPerUnit, (mat.mainTexture.height + mat.mainTexture.width) / 2f / mapView.DefaultSpritePixelsPerUnit);
                        quadTextureRender.sortingOrder = _order;
                        quadTextureRender.gameObject.SetActive(true);
                    }
                }
            });
        }
    }
}
