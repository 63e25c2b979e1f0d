/*
 * Base for skills that apply effects and fire bullets at a filtered set of roles. OnEvent runs a
 * fixed pipeline on the shared _cache. It gathers roles by relation, race and soldier type and
 * drops those outside the targetPosLimit mask. The overridable TargetFilter then narrows them, and
 * RunEvent applies effects and bullets before emptying _cache. Subclasses change targeting through
 * TargetFilter or the delivery through RunEvent.
 */
using HonorCore.Ref;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameLib;

namespace BattleSystem
{
    public abstract class EffectSkill : BattleSkill
    {
        /// <summary>
        /// These templates are shared by every target; fresh Effect and Bullet objects are built
        /// from them for each hit role.
        /// </summary>
        public readonly List<ReflectionData<Effect>> skillEffects = new List<ReflectionData<Effect>>();
        public readonly List<ReflectionData<Bullet>> bullets = new List<ReflectionData<Bullet>>();

        double _attackRangeSquared;
        /// <summary>
        /// 技能效果发动的概率
        /// </summary>
        public double effectProbability;

        /// <summary>
        /// 命中阵容的数量
        /// </summary>
        public uint maxHitPhalanxCount;
        /// <summary>
        /// 命中个体的数量
        /// </summary>
        public uint maxHitCount;

        public ERoleRelationType relationType;

        /// <summary>
        /// 1<<ERolePosType相加， 为0时代表无限制
        /// </summary>
        public uint targetPosLimit;

        /// <summary>
        /// Passed straight to the role query as extra race and soldier-type conditions.
        /// </summary>
        public ERaceType[] RelationRaceType;
        public SoldierType[] RelationSoldierType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole caster, Dictionary<string, object> processData)
        {
            caster.GetInteractiveRolesAndStatusCheck(relationType, _cache, RelationRaceType, RelationSoldierType); //把cache设为交互队伍
            BattleUtils.BattleTargetFilter(caster, _cache, targetPosLimit); //目标位置筛选
            TargetFilter(caster, _cache);	//目标筛选
            RunEvent(caster, processData);	//施放技能效果
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RunEvent(BattleRole caster, Dictionary<string, object> processData)
        {
            uint maxHitCount = 0;
            for (int i = 0; i < _cache.Count; i++)
            {
                BattleRole role = _cache[i];
                // The count includes roles whose probability roll fails, so with a limit of 3 only
                // the first three roles ever get a roll.
                if (this.maxHitCount != 0 && maxHitCount >= this.maxHitCount)
                {//有技能数量限制， 且次数未满
                    break;
                }
                maxHitCount++;
                // A probability of exactly 1 skips the random draw; otherwise each counted role
                // draws once and gets both effects and bullets only on success.
                if (effectProbability == 1 || caster.battle.Random.randomDouble() < effectProbability)
                {//效果施放概率为1 或者施放概率满足。
                    foreach (var effectData in skillEffects)
                    {//攻击单位
                        Effect effect = Effect.CreateEffect<Effect>(effectData,behavior);
                        effect.Init(caster, processData);
                        role.AddEffects(effect);
                    }
                    for (int j = 0; j < bullets.Count; j++)
                    {//攻击子弹
                        ReflectionData<Bullet> bullet = bullets[j];
                        BattleRole attackTarget=role;
                        Bullet newBullet = Bullet.CreateBullet<Bullet>(bullet,behavior);
                        if (newBullet is ITargetLock)
                        {
                            (newBullet as ITargetLock).LockedTarget = (attackTarget);
                        }
                        newBullet.Init(caster, processData);
                        // Bullets are turned toward their target and then move along that facing.
                        if(attackTarget!=null)newBullet.LookAt(attackTarget.position);
                        newBullet.moveDir = newBullet.Direction;
                        caster.Scene.AddObject(newBullet);
                    }
                }
            }
            // Clearing leaves _cache empty for the next event.
            _cache.Clear();
        }

        /// <summary>
        /// 由下层实现， 对来自BattleUtils.BattleTargetFilter的目标再进行筛选
        /// </summary>
        /// <param name="caster"></param>
        /// <param name="targets"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void TargetFilter(BattleRole caster, List<BattleRole> targets)
        {

        }
    }
    }
