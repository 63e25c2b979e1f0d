/*
 * Defines an abstract projectile, configured by SetData from a BulletConfig, that runs three lists
 * of action events: on hitting a role, at a fixed trigger interval, and when it ends. Each update
 * first fires Trigger events for the intervals that have elapsed. It then filters the caster's
 * interactive roles by collision radius and position mask and hits each role at most once, until
 * maxHitCount is reached. Finally it advances its clock by one frame. OnDummyRoleUpdate returns
 * true when the bullet should die; OnDummyRoleEnd then runs the End events and dispatches a
 * dispose event. OnDummyRoleStart resets the counters for each use.
 */
using System;
using System.Collections.Generic;
using HonorCore;
using HonorCore.Config;
using HonorCore.Mathlib;
using HonorCore.Ref;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BattleSystem
{
    public abstract class Bullet : DummyRole, IReflectionCreatable, IConfigurable<BulletConfig>
    {
        public enum EBulletEvent
        {
            Hit,
            Trigger,
            End,
            Count
        }

        /// <summary>
        /// Stored squared so the target filter can compare against squared distances: setting the
        /// radius to 2 stores 4, and the getter returns the square root.
        /// </summary>
        protected double collisionRadiusSquared;
        public double CollisionRadius
        {
            get { return Math.Sqrt(collisionRadiusSquared); }
            set { collisionRadiusSquared = value*value; }
        }

        public bool isClearWhenMaxAttackCount;
        public double speed;
        public Vector2d moveDir;

        public string startEffect;
        public string continueEffect;
        public string[] continueEffects;
        public bool continueEffectIsUpLv;
        public string endEffect;

        public uint maxHitCount;
        protected uint hitCount;
        public uint HitCount { get { return hitCount; } }

        public uint posLimitMask;
        public ERoleRelationType targetType;

        public double triggerInterval;
        /// <summary>
        /// Indexed by EBulletEvent cast to int; the constructor creates one list for each event
        /// before Count.
        /// </summary>
        protected List<List<IActionEvent>> bulletSkills;

        /// <summary>
        /// UUIDs already hit since OnDummyRoleStart, so each role is hit at most once per bullet
        /// life.
        /// </summary>
        protected HashSet<ulong> hitChecker = new HashSet<ulong>();
        protected double lastTriggerPassed;

        public double timeOut;
        protected double timePassed;

        public BattleBehavior behavior;
        
        /// <summary>
        /// One skill list per bullet event (Hit, Trigger, End).
        /// </summary>
        protected Bullet()
        {
            bulletSkills = new List<List<IActionEvent>>();
            for (int i = 0; i < (int)EBulletEvent.Count; i++)
            {
                bulletSkills.Add(new List<IActionEvent>());
            }
        }

        public override void OnDummyRoleStart()
        {
            hitCount = 0;
            hitChecker.Clear();
            // Starting one interval back makes the first update fire a trigger: with interval 0.5
            // and timePassed 0, elapsed is 0.5 and floor(0.5/0.5) gives one trigger.
            lastTriggerPassed = -triggerInterval;
            timePassed = 0;
            caster.Scene.DispatchEvent(BattleSystem.EBulletEvent.BulletAdd, this, caster);
        }

        public override void OnDummyRoleEnd()
        {
            OnBulletEnd();
            base.OnDummyRoleEnd();
            base.DispatchEvent(BattleSystem.EBulletEvent.BulletDispose, this);
        }
		
        protected virtual void OnBulletHit(BattleRole HitTarget)
        {
            foreach (IActionEvent skill in bulletSkills[(int) Bullet.EBulletEvent.Hit])
            {
                // The target is handed to a TargetLockSkill before OnEvent so that the skill acts
                // on the role just hit.
                if (skill is TargetLockSkill)
                {
                    ((TargetLockSkill)skill).AddTarget(HitTarget);
                }
                skill.OnEvent(this, processData);
                // Dispatched inside the loop, once per Hit skill; with an empty Hit list no Hit
                // event is dispatched.
                base.DispatchEvent(EBulletEvent.Hit, this, HitTarget);
            }
        }

        protected virtual void OnBulletTrigger()
        {
            for (int i = 0; i < bulletSkills[(int) Bullet.EBulletEvent.Trigger].Count; i++)
            {
                IActionEvent skill = bulletSkills[(int) Bullet.EBulletEvent.Trigger][i];
                skill.OnEvent(this, processData);
            }
        }

        protected virtual void OnBulletEnd()
        {
            for (int i = 0; i < bulletSkills[(int) Bullet.EBulletEvent.End].Count; i++)
            {
                IActionEvent skill = bulletSkills[(int) Bullet.EBulletEvent.End][i];
                skill.OnEvent(this, processData);
            }
        }

        public void AddBulletSkills(Bullet.EBulletEvent eventType, params IActionEvent[] skills)
        {
            bulletSkills[(int) eventType].AddRange(skills);
        }

        //return should die
        protected override bool OnDummyRoleUpdate()
        {
            List<BattleRole> filterTargets = caster.GetInteractiveRolesAndStatusCheck(targetType,targetCache);
            // A maxHitCount of 0 means no hit limit.
            if (maxHitCount != 0 && maxHitCount <= hitCount)
            {
                return true;
            }
            if (triggerInterval > 0)
            {
                double localTrigerTime = timePassed - lastTriggerPassed;
                // Catches up on missed intervals: with interval 0.2 and 0.5 elapsed, floor(2.5)
                // fires two triggers and moves lastTriggerPassed ahead by 0.4, carrying 0.1
                // forward.
                uint shouldTrigerTime = (uint) Math.Floor(localTrigerTime/triggerInterval);
                for (uint i = 0; i < shouldTrigerTime; i++)
                {
                    OnBulletTrigger();
                    lastTriggerPassed += triggerInterval;
                }
            }
            if (collisionRadiusSquared > 0)
            {
                BattleUtils.BattleTargetFilter(this, filterTargets, collisionRadiusSquared, posLimitMask);
                // The loop reads targetCache, which is cleared below so the next update starts
                // empty.
                foreach (BattleRole role in targetCache)
                {
                    if (maxHitCount != 0 && hitCount >= maxHitCount)
                    {
                        break;
                    }
                    if (!hitChecker.Contains(role.UUID))
                    {
                        // Hits within a single frame stop once maxHitCount is reached; the bullet
                        // ends on the next update.
                        hitCount++;
                        hitChecker.Add(role.UUID);
                        OnBulletHit(role);
                    }
                }
                targetCache.Clear();
            }
            // The clock advances after the hit check, so even a bullet with timeOut 0 tests
            // collisions on its first update.
            timePassed += BattleDefine.FRAME_DELTA;
            if (timePassed > timeOut)
            {
                // With maxHitCount 3 and 1 hit the bullet dies at timeout. With 3 hits this
                // returns false, and the max-hit check at the top of the next update ends it.
                if (isClearWhenMaxAttackCount)
                {
                    if (maxHitCount == 0)
                    {
                        return true;
                    }
                    if (maxHitCount != 0)
                    {
                        return maxHitCount > hitCount;
                    }
                }
                return true;
            }
           
            return false;
        }

        public override void Init(BattleRole caster, Dictionary<string, object> processData)
        {
            base.Init(caster, processData);
            // After base Init, the bullet is moved 0.6 units along Direction.
            position += Direction*0.6f;
        }

        private static Queue<IReflectionCreatable> creatableQueue = new Queue<IReflectionCreatable>();

        /// <summary>
        /// Expects args[0] to be a BulletConfig and args[1] the owning BattleBehavior. Each
        /// configured Hit, Trigger and End entry is instantiated and bound to that behavior. The
        /// results are appended to the existing lists.
        /// </summary>
        public virtual void SetData(params object[] args)
        {
            Config = (BulletConfig) args[0];
            behavior = (BattleBehavior) args[1];
            speed = Config.Speed;
            CollisionRadius = Config.CollisionRadius;
            startEffect = Config.StartEffect;
            continueEffect = Config.ContinueEffect;
            isClearWhenMaxAttackCount = Config.WhenMaxCountClear;
            continueEffects = Config.ContinueEffectAdd;
            // Set only to true here; a config without extra continue effects leaves the current
            // value unchanged.
            if (continueEffects!=null&&continueEffects.Length>0)
            {
                continueEffectIsUpLv = true;
            }
            endEffect = Config.EndEffect;

            // TargetPosLimit entries are combined into the mask passed to BattleTargetFilter.
            posLimitMask = BattleUtils.CombineMask<ERolePosType>(Config.TargetPosLimit);
            targetType = Config.RelationType;
            IActionEvent[] hits = new IActionEvent[Config.HitArray.Length];
            maxHitCount = Config.MaxHitCount;
            for (int i = 0; i < hits.Length; i++)
            {
                hits[i] = Config.HitArray[i].GetObject().SetBehavior(behavior);
            }
            IActionEvent[] triggers = new IActionEvent[Config.TriggerArray.Length];
            for (int i = 0; i < triggers.Length; i++)
            {
                triggers[i] = Config.TriggerArray[i].GetObject().SetBehavior(behavior);
            }
            IActionEvent[] ends = new IActionEvent[Config.EndArray.Length];
            for (int i = 0; i < ends.Length; i++)
            {
                ends[i] = Config.EndArray[i].GetObject().SetBehavior(behavior);
            }
            timeOut = Config.TimeOut;
            triggerInterval = Config.TriggerInterval;
            AddBulletSkills(EBulletEvent.Hit, hits);
            AddBulletSkills(EBulletEvent.Trigger, triggers);
            AddBulletSkills(EBulletEvent.End, ends);
        }

        public static T CreateBullet<T>(ReflectionData<T> data, BattleBehavior behavir)
            where T : IReflectionCreatable
        {
            // The behavior is passed as the creation argument to ReflectionUtils.Create.
            return ReflectionUtils.Create(data, behavir);
        }

        #region Data

        public BulletConfig Config { get; private set; }
        /// <summary>
        /// Reused on every update to avoid allocating a list per frame.
        /// </summary>
        private List<BattleRole> targetCache = new List<BattleRole>();
        public void SetConfig(BulletConfig config)
        {
            Config = config;
        }

        #endregion
    }
}
