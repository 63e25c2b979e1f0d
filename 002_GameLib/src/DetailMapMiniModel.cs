/*
 * Holds detail-map display state as a lazily created singleton. It has draw-order constants, a
 * tile size and two mutually exclusive toggles, one for resources and one for influence, and each
 * toggle raises a global event when it changes. Setting either toggle to true sets the other to
 * false through that toggle's own property, so listeners get an event for each toggle that
 * changes.
 */
namespace GameLib
{
    using HonorCore.Config;
    using HonorFore.Asset;
    using UnityEngine;
    using HonorFore.App;
    using UnityEngine.UI;

    /// <summary>
    /// 大地图的一些状态值.
    /// </summary>
    public class DetailMapMiniModel : ModelBase
    {
        static DetailMapMiniModel _instance;
        public static DetailMapMiniModel Instance
        {
            get
            {
                // The instance is created on first access, and every later access returns the same
                // one.
                if (_instance != null)
                {
                    return _instance;
                }
                _instance = new DetailMapMiniModel();
                return _instance;
            }
        }

        /// <summary>
        /// 地块项的化分单位.
        /// </summary>
        public int uLength = 1000;
        public const int townOrderId = 2;
        public const int areaOrderId = 1;
        public const int backGroundOrderId = 0;

        public const int rangOrderId = 1;

        public Vector2 tileSize;

        bool isShowRes = false;
        /// <summary>
        /// 获取当前是否显示资源
        /// </summary>
        public bool IsShowRes
        {
            get
            {
                return isShowRes;
            }
            set
            {
                if (value != isShowRes)
                {
                    // The event is raised before the field is stored, so a listener that reads
                    // IsShowRes at that moment still sees the old value.
                    Main.Inst.GlobalEvent.DispatchEvent(eName.DetailMapSetShowRes, value);
                }
                // Trace with influence on and resources off: setting IsShowRes = true raises
                // DetailMapSetShowRes(true), and then IsShowInfluence = false raises
                // OnRefreshDetailMapInfluence(false). Because isShowRes is still false at that
                // point, no call comes back here.
                if (IsShowInfluence & value)
                {
                    IsShowInfluence = false;
                }
                isShowRes = value;
            }
        }
        /// <summary>
        /// 获取当前是否显示势力
        /// </summary>
        bool isShowInfluence = true;

        /// <summary>
        /// 当IsShow为true时,IsShowRes一定为false
        /// </summary>
        public bool IsShowInfluence
        {
            get
            {
                return isShowInfluence;
            }
            set
            {
                if (value != isShowInfluence)
                {
                    isShowInfluence = value;
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnRefreshDetailMapInfluence, value);
                }
                if (this.isShowRes & value)
                {
                    IsShowRes = false;
                }
            }
        }
    }
}
