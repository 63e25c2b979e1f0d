/*
 * Base class for battle effects placed on a role. Init records the caster, replacing a Bullet with
 * its root caster, and stores the process data. OnStart and OnEnd then announce the effect to the
 * target and, when a caster was recorded, to the caster too. Subclasses supply values through
 * SetData and override OnTrigger and OnCover to decide interval completion and replacement.
 * CreateEffect builds instances through ReflectionUtils.
 */
using System.Collections.Generic;
using HonorCore.Ref;

namespace BattleSystem
{
    /// <summary>
    /// 【战斗】效果
    /// </summary>
    public abstract class Effect : RoleObject.BattleTimer, IReflectionCreatable
    {
        /// <summary>
        /// Stays 0 when the parameterless constructor is used, until a subclass assigns ID.
        /// </summary>
        private long _id;
        /// <summary>
        /// 覆盖， true： 覆盖之前效果； false：之前效果还在，总共存在两个，会被收到叠加效果
        /// </summary>
        private bool _cover;
        private BattleRole _caster;
        private uint _effectStatusMask;
        /// <summary>
        /// true: 强制触发，效果强制执行；false：根据免疫特性是否被屏蔽
        /// </summary>
        public bool forceEffect;
        /// <summary>
        /// true：强制显示；false：根据战斗配置来决定是否显示。
        /// </summary>
        public bool forceDisplay;
        /// <summary>
        /// true：为加速减速性质的特效
        /// </summary>
        public bool timeControl;
        /// <summary>
        /// 持续时间
        /// </summary>
        public double duration;
        /// <summary>
        /// 实际持续时间
        /// </summary>
        public double realDuration;
        /// <summary>
        /// 触发效果的间隔
        /// </summary>
        public double interval;
        /// <summary>
        /// 是否无条件驱散
        /// </summary>
        public bool isDisperse;
        /// <summary>
        /// 触发效果的几率
        /// </summary>
        public double probability;

        private Dictionary<string, object> _processData = null;

        private uint _effectTypeMask;

        public Dictionary<string, object> ProcessData
        {
            get { return _processData; }
            protected set { _processData = value; }
        }

        public virtual uint EffectStatusMask
        {
            get { return _effectStatusMask; }
            set { _effectStatusMask = value; }
        }

        public virtual uint EffectTypeMask
        {
            get { return _effectTypeMask; }
            set { _effectTypeMask = value; }
        }

        public BattleRole self;
        //传人的comm进来
        public BattleBehavior behavior;

        public BattleRole Caster { get { return _caster; } }

        public long ID { get { return _id; } protected set { _id = value; } }

        public virtual bool Cover { get { return _cover; } set { _cover = value; } }

        protected Effect(long id)
        {
            _id = id;
        }

        protected Effect()
        {
        }


        /// <summary>
        /// 设置效果值
        /// </summary>
        /// <param name="args"></param>
        public abstract void SetData(params object[] args);

        /// <summary>
        /// 初始化效果值
        /// </summary>
        public void Init(BattleRole caster, Dictionary<string, object> processData)
        {
            // Effects fired by a Bullet are credited to its RootCaster, so caster events reach
            // that root rather than the projectile.
            _caster = caster is Bullet ? ((Bullet)caster).RootCaster : caster;
            // Keeps the dictionary reference passed in; this effect and the caller then work on
            // the same dictionary.
            ProcessData = processData;
        }

        public void SetBehavior(BattleBehavior behavior)
        {
            this.behavior = behavior;
        }

        /// <summary>
        /// 当效果开始时调用
        /// </summary>
        public virtual void OnStart(BattleRole target)
        {
            // The target is notified before self is assigned, so listeners still see the earlier
            // self value; the caster event below needs Init to have set a caster first.
            target.DispatchEvent(ERoleEvent.EffectStart, target, this);
            self = target;
            if (_caster != null)
                _caster.DispatchEvent(ERoleEvent.CasterEffectStart, target, this);
        }

        /// <summary>
        /// 当效果被执行
        /// 返回true 则通知此效果暂时完成，下一次的执行时间间隔轮轮换到下一个效果
        /// <para>返回false 则继续执行此效果，直到下一次执行间隔</para>
        /// </summary>
        public virtual bool OnTrigger(BattleRole target)
        {
            return true;
        }

        /// <summary>
        /// 当效果结束时调用
        /// </summary>
        public virtual void OnEnd(BattleRole target)
        {
            // Reads the mask through a cast to BattleEffect; if it shares any bit with 129, the
            // target's StrengthenCount drops by one before the end events go out.
            if ((((BattleEffect)this).EffectTypeMask & 129u) != 0)
                target.StrengthenCount--;
            target.DispatchEvent(ERoleEvent.EffectEnd, target, this);
            if (_caster != null)
                _caster.DispatchEvent(ERoleEvent.CasterEffectEnd, target, this);
        }

        /// <summary>
        /// 使用传入的效果覆盖本効果
        /// 效果使用cover模式下，该方法被调用，
        /// 如果该方法返回true表示传入的效果替代本效果，否则拒绝传入的效果
        /// </summary>
        public virtual bool OnCover(Effect incomingEffect)
        {
            // By default, every incoming effect is accepted in cover mode.
            return true;
        }

        public static T CreateEffect<T>(ReflectionData<T> data, BattleBehavior behavior) where T : Effect
        {
            // Construction is handed to ReflectionUtils, which receives the behavior as passed.
            return ReflectionUtils.Create(data, behavior);
        }
    }
}
