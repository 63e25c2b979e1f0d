/*
 * Holds the settings for swapping a skill behaviour and maps itself to SwitchSkillEffect. It has
 * the behaviour type to replace, the replacement behaviour config, and an overBack flag.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("转换技能行为","swap")]
    public class SwitchSkillEffectConfig : BattleEffectConfig
    {
        /// <summary>
        /// Defaults to EBehaviorType.Attack.
        /// </summary>
        public readonly EBehaviorType BehaviorType = EBehaviorType.Attack;
        public readonly BattleBehaviorConfig SwitchBehavior;
        public readonly bool overBack;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(SwitchSkillEffect);
        }
    }
}
