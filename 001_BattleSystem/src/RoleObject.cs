/*
 * Base class for units that can fight. It holds the current and default behavior, status bit
 * masks, a camp number and an effect table keyed by long. Init must run before effects are used,
 * because it creates that table and starts the default behavior with forced interruption. Behavior
 * switching and effect adding do nothing here (DoBehavior returns false, AddEffect is empty), so
 * subclasses supply them. Status queries test the mask with either an all-bits or an any-bit
 * check, and the nested BattleTimer supplies Behavior and Effect with their elapsed-time counters.
 */
using System.Collections.Generic;
using HonorCore.Ref;
using HonorCore.Set;

namespace BattleSystem
{
    /// <summary>
    /// 出战对象（包括角色、公会城的炮台等出战单位，可进行战斗）
    /// </summary>
    public abstract class RoleObject : SceneObject
    {
        protected const uint DEFAULT_STATUS_MASK = 0;

        // 当前行为
        protected Behavior currentBehavior;
        // 默认行为
        protected Behavior defaultBehavior;
        // 状态标记
        protected uint statusMask = DEFAULT_STATUS_MASK;
        //状态类型标记
        protected uint statusTypeMask = 0;

        // 效果队列
        protected Queue<Effect> _effectQueue = new Queue<Effect>();
        // 效果字典
        protected DictionaryExpand<long, ArrayList<Effect>> effects;

        //战斗数据
        private BattleRoleData _data;

        public DictionaryExpand<long, ArrayList<Effect>> Effects { get { return effects; } }
        /// <summary>
        /// 以地图左下角为起始，格子单位坐标
        /// </summary>
        public int mZoneX, mZoneY;
        /// <summary>
        /// 以地图左下角为起始，格子单位坐标
        /// </summary>
        public HonorCore.Mathlib.Vector2d mZonePosition { get { return new HonorCore.Mathlib.Vector2d(position.x + 100, position.y + 100); } }

        // 启动
        public override bool Enable
        {
            set
            {
                if (value != Enable)
                {
                    // Any change of Enable, on or off, first forces an IdleBehavior while the old
                    // Enable value is still in place.
                    DoBehavior(new IdleBehavior(), true);
                }
                base.Enable = value;
            }
        }

        public uint StatusMask { get { return statusMask; } }

        public Behavior CurrentBehavior { get { return currentBehavior; } }

        public bool IsMoveBehavioring() { return CurrentBehavior is MoveBehavior || CurrentBehavior is MoveToBehavior; }

        public bool IsBattleBehavioring() { return CurrentBehavior is BattleBehavior; }

        private int _camp;
        public int Camp { get { return _camp; } set { _camp = value; } }

        /// <summary>
        /// Decremented by Effect.OnEnd for effects whose type mask overlaps 129.
        /// </summary>
        public int StrengthenCount;

        public virtual BattleRoleData Data { get { return _data; } }

        protected RoleObject()
        {
        }

        protected RoleObject(BattleScene scene) : base(scene)
        {
        }

        public virtual void Init(Behavior defaultBehavior, BattleRoleData data)
        {
            _data = data;
            // Replaces any previous table, so calling Init again drops existing effects.
            effects = new DictionaryExpand<long, ArrayList<Effect>>();
            this.defaultBehavior = defaultBehavior;
            DoBehavior(defaultBehavior, true);
        }

        /// <summary>
        /// 清除所有效果
        /// </summary>
        public void ClearEffect()
        {
            // Guards calls made before Init has created the table.
            if (effects != null)
            {
                effects.Clear();
            }
        }

        /// <summary>
        /// 执行行为
        /// </summary>
        public bool DoBehavior(Behavior behavior)
        {
            return DoBehavior(behavior, false);
        }

        public bool DoDefaultBehavior(bool forceInterrupt)
        {
            return DoBehavior(defaultBehavior, forceInterrupt);
        }

        public virtual bool DoBehavior(Behavior behavior, bool forceInterrupt)
        {
            // The base class never switches behavior; subclasses decide whether a switch succeeds
            // and how forceInterrupt is used.
            return false;
        }

        /// <summary>
        /// 给选中目标添加效果
        /// </summary>
        /// <param name="effects"></param>
        public virtual void AddEffects(params Effect[] effects)
        {
            for (int i = 0, len = effects.Length; i < len; ++i)
            {
                AddEffect(effects[i]);
            }
        }

        /// <summary>
        /// 给选中目标添加效果
        /// </summary>
        /// <param name="effect"></param>
        public virtual void AddEffect(Effect effect)
        {

        }

        public bool StatusCheck(uint statusMask)
        {
            // True only when every requested bit is set, e.g. mask 0b0110 passes 0b0010 but fails
            // 0b0011; a query of 0 always passes.
            return (this.statusMask & statusMask) == statusMask;
        }

        public bool StatusCheckMore(uint statusMask)
        {
            // True when any requested bit is set, so a query of 0 always fails.
            return (this.statusMask & statusMask) != 0;
        }

        public class BattleTimer
        {
            /// <summary>
            /// Elapsed-time counters shared by Behavior and Effect through inheritance; both start
            /// at 0.
            /// </summary>
            public double TimePassed { get; set; }

            public double LastTriggerPassed { get; set; }
        }
    }
}
