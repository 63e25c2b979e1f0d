/*
 * Applies one of two effect lists, once, at the moment it starts on a role. OnStart checks whether
 * the battle's configured scene types include sType. It then rolls against sucPer for a match or
 * failPer for a mismatch, and on success adds new instances of that branch's effects to the
 * target. Afterwards it marks itself dispersed, whatever the outcome of the roll.
 */
using System.Collections.Generic;
using System.Linq;
using HonorCore.Ref;
using HonorCore.Enent;

namespace BattleSystem
{
    /// <summary>
    /// 场景驱动
    /// </summary>
    public class SceneTypeEffect : BattleEffect
    {
        /// <summary>
        /// 成功几率
        /// </summary>
        private double sucPer;

        /// <summary>
        /// 成功调用效果
        /// </summary>
        private List<ReflectionData<Effect>> sucEffects = new List<ReflectionData<Effect>>();

        /// <summary>
        /// 失败几率
        /// </summary>
        private double failPer;

        /// <summary>
        /// 失败调用效果
        /// </summary>
        private List<ReflectionData<Effect>> failEffects = new List<ReflectionData<Effect>>();

        /// <summary>
        /// 当前场景
        /// </summary>
        private ESecenType sType;

        /// <summary>
        /// 设置数据 (配置对象） 
        /// </summary>
        /// <param name="args"></param>
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            // args[0] must be a SceneTypeEffectConfig. sucEffects and failEffects are appended to.
            SceneTypeEffectConfig config = (SceneTypeEffectConfig)args[0];
            // Both rates are compared against the battle's random draw, and a rate of exactly 1
            // skips the draw.
            sType = config.sceneType;
            sucPer = config.sucEffectsPer;
            failPer = config.failEffectsPer;
            for (int i = 0; i < config.sucEffects.Length; i++)
            {
                sucEffects.Add(config.sucEffects[i].GetObject());
            }
            for (int i = 0; i < config.failEffects.Length; i++)
            {
                failEffects.Add(config.failEffects[i].GetObject());
            }
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            // Contains here is the LINQ extension from System.Linq, so sceneTypes only needs to be
            // enumerable.
            if (target.battle.Config.sceneTypes.Contains(sType))
            {
                // With a rate of exactly 1, nothing is taken from the battle's random source, so
                // later draws in the battle's sequence are left unchanged.
                if (sucPer == 1)
                {
                    for (int i = 0; i < sucEffects.Count; i++)
                    {
                        Effect effect = Effect.CreateEffect<Effect>(sucEffects[i], behavior);
                        // The target is both the source passed to Init and the role that receives
                        // the effect.
                        effect.Init(target,ProcessData);
                        target.AddEffects(effect);
                    }
                }
                else
                {
                    // With sucPer 0.3, the success effects are applied only when the draw comes
                    // out below 0.3.
                    if (target.battle.Random.randomDouble() < sucPer)
                    {
                        for (int i = 0; i < sucEffects.Count; i++)
                        {
                            Effect effect = Effect.CreateEffect<Effect>(sucEffects[i], behavior);
                            effect.Init(target,ProcessData);
                            target.AddEffects(effect);
                        }
                    }
                }

            }
            else
            {
                if (failPer == 1)
                {
                    for (int i = 0; i < failEffects.Count; i++)
                    {
                        Effect effect = Effect.CreateEffect<Effect>(failEffects[i], behavior);
                        effect.Init(target,ProcessData);
                        target.AddEffects(effect);
                    }
                }
                else
                {
                    // The mismatch branch follows the same rule as the match branch, using failPer
                    // and failEffects.
                    if (target.battle.Random.randomDouble() < failPer)
                    {
                        for (int i = 0; i < failEffects.Count; i++)
                        {
                            Effect effect = Effect.CreateEffect<Effect>(failEffects[i], behavior);
                            effect.Init(target,ProcessData);
                            target.AddEffects(effect);
                        }
                    }
                }
            }

            // This is set after both branches, so the effect acts once per OnStart, even when the
            // roll failed or the chosen list was empty.
            isDisperse = true;
        }

        public override void OnEnd(BattleRole target)
        {
            // OnStart subscribes to nothing, so there is nothing extra to undo here beyond the
            // base class.
            base.OnEnd(target);
        }
    }
}
