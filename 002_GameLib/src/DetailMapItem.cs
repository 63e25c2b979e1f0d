/*
 * Base for clickable detail-map nodes. It stores an integer grid cell (u, v) and a shown flag that
 * the virtual Show and Hide set, and subclasses can override both.
 */
namespace GameLib
{
    using HonorFore.App;
    using UnityEngine;

    /// <summary>
    /// 详细图地图的所有点击节点.包括Tag.领地等
    /// </summary>
    public class DetailMapItem : MonoSwitch
    {
        public int u;
        public int v;
        public Vector2 Point
        {
            get
            {
                return new Vector2(u, v);
            }
            set
            {
                // Casting truncates toward zero, so (3.7, -2.2) becomes u = 3, v = -2.
                u = (int)value.x;
                v = (int)value.y;
            }
        }

        public int type;
        bool _isShow;

        public bool IsShow
        {
            get
            {
                return _isShow;
            }
        }

        public virtual void Show(bool isPlayAnimation = true)
        {
            _isShow = true;
        }

        public virtual void Hide(bool isPlayAnimation = true)
        {
            _isShow = false;
        }
    }
}
