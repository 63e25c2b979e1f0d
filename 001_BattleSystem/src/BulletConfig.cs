/*
 * Abstract serialized bullet description. It holds skill configs to run on hit, at each trigger
 * interval and at the end, asset names marked ConfigAsset, relation and position filters, and
 * numeric flight settings. GetObject does not build a bullet. Instead it returns a
 * ReflectionData<Bullet> that pairs the type from the subclass's GetEffectType with a one-element
 * argument array holding this config, so the bullet object is produced later from that pair.
 * ConfigRef exposes a per-instance list of referenced configs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;
using HonorCore.Ref;

namespace BattleSystem
{
    /// <summary>
    /// 子弹配置
    /// </summary>
    [Serializable]
    public abstract class BulletConfig : Config, IParsableConfig<ReflectionData<Bullet>>, IConfigRef
    {
        /// <summary>
        /// 击中播放的技能
        /// </summary>
        public readonly BattleSkillConfig[] HitArray;

        /// <summary>
        /// 触发间隔后需要播放的技能
        /// </summary>
        public readonly BattleSkillConfig[] TriggerArray;

        /// <summary>
        /// 结束时候需要播放的技能
        /// </summary>
        public readonly BattleSkillConfig[] EndArray;

        /// <summary>
        /// 开始播放
        /// </summary>
        [ConfigAsset]
        public readonly string StartEffect;

        /// <summary>
        /// 飞行过程需要播放的特效
        /// </summary>
        [ConfigAsset]
        public readonly string ContinueEffect;

        [ConfigAsset]
        public readonly string[] ContinueEffectAdd;

        /// <summary>
        /// 命中后需要播放的特效
        /// </summary>
        [ConfigAsset]
        public readonly string EndEffect;

        /// <summary>
        /// 命中的敌我关系
        /// </summary>
        public readonly ERoleRelationType RelationType;

        /// <summary>
        /// 限制目标位类型
        /// </summary>
        public readonly ERolePosType[] TargetPosLimit;
        
        /// <summary>
        /// 飞行速度
        /// </summary>
        public readonly double Speed;

        /// <summary>
        /// 飞行存在时间，时间结束拥有触发能力会被设置为触发结束
        /// </summary>
        public readonly double TimeOut;

        /// <summary>
        /// 最大命中数，如果为0所有对象都受到影响
        /// </summary>
        public readonly uint MaxHitCount;

        /// <summary>
        /// 触发间隔秒数，如果< 0秒，则根据效果总效果中期间
        /// </summary>
        public readonly double TriggerInterval;

        /// <summary>
        /// 碰撞半径
        /// </summary>
        public readonly double CollisionRadius;

        /// <summary>
        /// 当达到单位上限时候清除子弹
        /// 否则单位死亡后子弹仍旧存在
        /// </summary>
        public readonly bool WhenMaxCountClear;

        /// <summary>
        /// Each subclass supplies the concrete type placed in the ReflectionData; the only argument
        /// supplied alongside it is this config.
        /// </summary>
        protected abstract Type GetEffectType();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReflectionData<Bullet> GetObject()
        {
            // A new ReflectionData and argument array are created on every call, but every one
            // refers to this same config instance.
            return new ReflectionData<Bullet>(GetEffectType(), new object[] {this});
        }

        public List<Config> ConfigRef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._configRef; }
        }

        /// <summary>
        /// Declared after the property but set by its initializer when the object is created, so
        /// ConfigRef starts as an empty list rather than null.
        /// </summary>
        private List<Config> _configRef = new List<Config>();
    }

}
