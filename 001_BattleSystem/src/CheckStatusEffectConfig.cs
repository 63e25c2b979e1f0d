/*
 * Holds the settings for a status check and maps itself to CheckStatusEffect. It lists the
 * statuses to look for and a combine flag. It then has four nested effect lists, covering the
 * target and the caster in each outcome. The config ends with update and dispose-at-end flags.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("判断状态","SwitchStatus")]
    public class CheckStatusEffectConfig : BattleEffectConfig
    {
        public readonly ERoleStatus[] WorkingStatuses;
        public readonly bool IsCombine;
        public readonly bool isSelf;
        /// <summary>
        /// Per1 to Per4 are each declared directly ahead of one of the four effect lists. How the
        /// numbers are used is left to CheckStatusEffect.
        /// </summary>
        public readonly double Per1;
        public readonly BattleEffectConfig[] WorkingEffects;
        public readonly double Per2;
        public readonly BattleEffectConfig[] LoseEffects;
        public readonly double Per3;
        public readonly BattleEffectConfig[] casterWorkingEffects;
        public readonly double Per4;
        public readonly BattleEffectConfig[] casterLoseEffects;
        public readonly bool isUpdate;
        public readonly bool isDisposeOnEnd;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(CheckStatusEffect);
        }
    }
}
