/*
 * Base for skills that run as action events. A subclass implements OnEvent(role, processData),
 * while the config and the owning behavior are injected through SetConfig and SetBehavior.
 * SetBehavior returns this so it can be chained after a factory call, as ShieldEffect does with
 * GetObject().SetBehavior(behavior). _cache is one list per skill that subclasses refill for
 * target lookups; AggroSkill, for example, passes it to GetInteractiveRolesAndStatusCheck.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    public abstract class BattleSkill : IActionEvent, IConfigurable<BattleSkillConfig>
    {
        /// <summary>
        /// 查找缓存
        /// </summary>
        protected readonly List<BattleRole> _cache = new List<BattleRole>();

        //============成员变量
        private BattleSkillConfig _config;

        public BattleBehavior behavior;

        //============只读属性
        public BattleSkillConfig Config
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._config; }
        }

        //============抽象函数
        public abstract void OnEvent(BattleRole BattleRole, Dictionary<string, object> processData);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfig(BattleSkillConfig config)
        {
            this._config = config;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BattleSkill SetBehavior(BattleBehavior behavior)
        {
            this.behavior = behavior;
            return this;
        }
    }
}
