using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// 地图带箭头的线控制类
    /// </summary>
    public class MapLineData
    {
        public MapLineDirection direction;

        /// <summary>
        /// 线和角色的夹角
        /// </summary>
        public float Angle;
    }


    /// <summary>
    /// 部队移动各项信息集合
    /// </summary>
    public class MapLineTroopData
    {
        /// <summary>
        /// This is kept as a plain field behind the StartPos property.
        /// </summary>
        private Vector3 startPos;

        public TroopState state;
        public Vector2 direction;

        /// <summary>
        /// 地图线条的终点位置
        /// </summary>
        public Transform endPos;

        /// <summary>
        /// 移动时，判断当前距离的终点位置
        /// </summary>
        public Transform checkDistancePos;

        /// <summary>
        /// 部队需要移动的Gameobject
        /// </summary>
        public GameObject obj;

        /// <summary>
        /// 部队的基础数据
        /// </summary>
        public MapArmyData armyData;



        public bool isAlpha;

        /// <summary>
        /// 所属线条的终点线宽
        /// </summary>
        public TwoDimensionLine endPosLine;

        /// <summary>
        /// 所属线条的阴影线宽
        /// </summary>
        public TwoDimensionLine alphaLine;

        /// <summary>
        /// 所属线条的充能线宽
        /// </summary>
        public TwoDimensionLine chargeLine;

        /// <summary>
        /// 部队出发目的地
        /// </summary>


        public Vector3 StartPos { get => startPos; set => startPos = value; }

        /// <summary>
        /// The remaining fields are filled by the caller after construction; only obj is set here.
        /// </summary>
        public MapLineTroopData(GameObject _obj)
        {
            obj = _obj;
        }
    }
}
