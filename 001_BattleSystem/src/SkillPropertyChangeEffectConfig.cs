/*
 * Holds the settings for changing skill properties and maps itself to SkillPropertyChangeEffect.
 * The target is picked by behaviour type, skill id and role type. The properties, values and
 * operators are each held as a single string, next to arrays of added times and skill ids. It
 * implements IVaryingExtensionRef with one private field.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    
    [Serializable,NamedSubConfig("技能增加","SkillPropertyChange")]
    public class SkillPropertyChangeEffectConfig : BattleEffectConfig,IVaryingExtensionRef
    {
        /// <summary>
        /// Defaults to EBehaviorType.SuperSkill.
        /// </summary>
        public readonly EBehaviorType skillType = EBehaviorType.SuperSkill;
        public readonly string changeMsg;
        public readonly double[] addTime;
        public readonly long[] addSkills;
        public readonly long TargetSkillId;
        public readonly EBattleRoleType roleType;
        public readonly string SkillProperties;
        public readonly string ChangeValues;
        public readonly string Operators;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(SkillPropertyChangeEffect);
        }
        
        /// <summary>
        /// Starts as null and can be replaced at any time through the VaryingExtension setter,
        /// unlike the readonly fields above.
        /// </summary>
        private VaryingExtension _extension;
        public VaryingExtension VaryingExtension {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _extension; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _extension = value;}
        }
    }
}
