using HonorCore.Enent;
using HonorCore.Mathlib;
using System;

namespace BattleSystem
{
    /// <summary>
    /// 场景对象
    /// </summary>
    public class SceneObject : EventListeners
    {
        #region 属性

        private bool _enable;

        /// <summary>
        /// 是否可执行
        /// </summary>
        public virtual bool Enable
        {
            get => _enable;
            set
            {
                // The event fires only on a real change, so setting the same value twice
                // dispatches nothing.
                if (value == _enable)
                    return;

                _enable = value;
                base.DispatchEvent(_enable ? ERoleEvent.RoleActivity : ERoleEvent.RoleBusy, this);
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        public Vector2d position;

        /// <summary>
        /// 方向
        /// </summary>
        private Vector2d _direction;
        public Vector2d Direction
        {
            get => _direction;
            set
            {
                // A zero vector is ignored so the last facing is kept. For example, a LookAt at a
                // point a hair away that normalizes to zero leaves the direction as it was.
                if (value != Vector2d.Zero)
                {
                    _direction = value;
                }
            }
        }

        /// <summary>
        /// 占地范围
        /// </summary>
        public Sphere3d sphere;

        public Sphere3d worldSphere;

        /// <summary>
        /// 唯一编号 , 0 代表临时对象
        /// </summary>
        public UInt64 UUID;

        private BattleScene _scene;

        /// <summary>
        /// 场景
        /// </summary>
        public virtual BattleScene Scene { get => _scene; set => _scene = value; }

        #endregion

        #region 构造

        public SceneObject()
        {
            // A new object takes part in the scene's updates until it is disabled.
            _enable = true;
        }

        public SceneObject(BattleScene scene) : this()
        {
            _scene = scene;
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// 看向某个地方
        /// </summary>
        /// <param name="pos"></param>
        public virtual void LookAt(Vector2d pos)
        {
            // Looking at your own position would normalize a zero vector, so it returns early and
            // the facing stays the same.
            if (pos == position)
                return;

            Direction = (pos - position).Normalized;
        }

        /// <summary>
        /// 碰撞
        /// </summary>
        /// <param name="v2dSpeed"></param>
        /// <returns></returns>
        public virtual bool Collision(ref Vector2d v2dSpeed)
        {
            // The base object never blocks movement and leaves v2dSpeed unchanged; subclasses
            // override this to collide.
            return false;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public virtual void Update()
        {
            
        }

        #endregion
    }
}
