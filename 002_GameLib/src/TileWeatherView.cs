/*
 * Switches looping particle effects for snow, grassland and volcano to match the terrain under the
 * screen. OnShowTerrain samples the tiles under the screen center and corners through the map view
 * and maps them to a terrain type. When that type differs from the shown one, it starts the new
 * group's particles looping and lets the old group's run out. The map view field must be set and
 * initialized before anything happens, and screen size is read once in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameLib
{
    public class TileWeatherView : MonoBehaviour
    {
        List<ParticleSystem> mXueParticleList = new List<ParticleSystem>();
        List<ParticleSystem> mCaoParticleList = new List<ParticleSystem>();
        List<ParticleSystem> mHuoParticleList = new List<ParticleSystem>();

        /// <summary>
        /// These are group roots found in Awake; each paired list holds the particle systems
        /// gathered from its root.
        /// </summary>
        private Transform mXueTran, mCaoTran, mHuoTran;
        /// <summary>
        /// Holds the terrain currently shown; starts at the enum's default value.
        /// </summary>
        private TerrainType mShowType;
        public TileMap2DView45R _tileMapView;

        Transform mTran;

        int screenWidht;
        int screenHeight;

        private void Awake()
        {
            mTran = transform;
            mXueTran = mTran.Find("xue");
            GameUtils.GetAllChildInList(mXueParticleList, mXueTran.gameObject);
            mCaoTran = mTran.Find("caodi");
            GameUtils.GetAllChildInList(mCaoParticleList, mCaoTran.gameObject);
            mHuoTran = mTran.Find("huoshan");
            GameUtils.GetAllChildInList(mHuoParticleList, mHuoTran.gameObject);

            // Cached once, so a later resolution change is not reflected in the sampled points.
            screenWidht = Screen.width;
            screenHeight = Screen.height;
        }

        /// <summary>
        ///  展示地形变化
        /// </summary>
        public void OnShowTerrain()
        {
            if (_tileMapView != null && _tileMapView.isInit)
            {
                TerrainType newType = GetNowTerrainType();

                // Only a change triggers work; the new group starts before the old one stops
                // looping.
                if (mShowType != newType)
                {
                    ShowWeather(newType);
                    CloseWeather(mShowType);
                    mShowType = newType;
                }
            }
        }

        /// <summary>
        /// 打开新地形特效
        /// </summary>
        /// <param name="_type"></param>
        private void ShowWeather(TerrainType _type)
        {
            switch (_type)
            {
                case TerrainType.Grassland:
                    // Stop then Play restarts each system from the beginning with looping on, even
                    // if it was still running out after an earlier close.
                    mCaoTran.gameObject.SetActive(true);
                    for (int i = 0; i < mCaoParticleList.Count; i++)
                    {
                        ParticleSystem sys = mCaoParticleList[i];
                        sys.Stop();
                        sys.loop = true;
                        sys.Play();
                    }
                    break;
                case TerrainType.IceField:
                    mXueTran.gameObject.SetActive(true);
                    for (int i = 0; i < mXueParticleList.Count; i++)
                    {
                        ParticleSystem sys = mXueParticleList[i];
                        sys.Stop();
                        sys.loop = true;
                        sys.Play();
                    }
                    break;
                case TerrainType.Volcano:
                    mHuoTran.gameObject.SetActive(true);
                    for (int i = 0; i < mHuoParticleList.Count; i++)
                    {
                        ParticleSystem sys = mHuoParticleList[i];
                        sys.Stop();
                        sys.loop = true;
                        sys.Play();
                    }
                    break;
                // None and any other type show nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// 关闭老的地形特效
        /// </summary>
        /// <param name="_type"></param>
        private void CloseWeather(TerrainType _type)
        {
            switch (_type)
            {
                case TerrainType.Grassland:
                    for (int i = 0; i < mCaoParticleList.Count; i++)
                    {
                        ParticleSystem sys = mCaoParticleList[i];
                        // Only looping is turned off: the group stays active and each system stops
                        // emitting after its current cycle, so effects fade out rather than
                        // vanish.
                        sys.loop = false;
                    }
                    break;
                case TerrainType.IceField:
                    for (int i = 0; i < mXueParticleList.Count; i++)
                    {
                        ParticleSystem sys = mXueParticleList[i];
                        sys.loop = false;
                    }
                    break;
                case TerrainType.Volcano:
                    for (int i = 0; i < mHuoParticleList.Count; i++)
                    {
                        ParticleSystem sys = mHuoParticleList[i];
                        sys.loop = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取当前天气
        /// </summary>
        /// <returns></returns>
        private TerrainType GetNowTerrainType()
        {
            if (_tileMapView.isInit)
            {
                // Screen space has its origin at bottom left; integer division centers the point,
                // e.g. 1080 by 1920 gives (540, 960).
                Vector2 center = new Vector2(screenWidht / 2, screenHeight / 2);
                Vector2 leftUp = new Vector2(0, screenHeight);
                Vector2 rightUp = new Vector2(screenWidht, screenHeight);
                Vector2 leftDown = Vector2.zero;
                Vector2 rightDown = new Vector2(screenWidht, 0);

                int[] topLeft = _tileMapView.getLiveTileInScreenPos(leftUp);
                int[] topRight = _tileMapView.getLiveTileInScreenPos(rightUp);
                int[] bottomLeft = _tileMapView.getLiveTileInScreenPos(leftDown);
                int[] bottomRight = _tileMapView.getLiveTileInScreenPos(rightDown);

                int[] centerIndex = _tileMapView.getLiveTileInScreenPos(center);

                // Each sampled tile is read as a pair of indices, element 0 then element 1.
                int topLeftType = MapModel.Instance.GetTerrainForUV(topLeft[0], topLeft[1]);
                int topRightType = MapModel.Instance.GetTerrainForUV(topRight[0], topRight[1]);
                int bottomLeftType = MapModel.Instance.GetTerrainForUV(bottomLeft[0], bottomLeft[1]);
                int bottomRightType = MapModel.Instance.GetTerrainForUV(bottomRight[0], bottomRight[1]);
                int centerType = MapModel.Instance.GetTerrainForUV(centerIndex[0], centerIndex[1]);

                // The center type is passed first, which decides the result in GetTheSameInt.
                int deceted = GetTheSameInt(centerType, topLeftType, topRightType, bottomLeftType, bottomRightType);

                return (TerrainType)deceted;
            }
            // Unreachable through OnShowTerrain, which checks isInit first.
            return TerrainType.None;
        }

        /// <summary>
        /// Every item comes from the array, so Contains is true on the first pass and the first
        /// argument is returned. Called here, that is the center tile's terrain, whatever the
        /// corners hold.
        /// </summary>
        private int GetTheSameInt(params int[] _intArray)
        {
            for (int i = 0; i < _intArray.Length; i++)
            {
                int item = _intArray[i];

                if (_intArray.Contains(item))
                {
                    return item;
                }
            }

            return _intArray[0];
        }
    }
}
