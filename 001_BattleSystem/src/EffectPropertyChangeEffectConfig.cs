/*
 * Holds the settings for changing the properties of an effect behaviour and maps itself to
 * EffectPropertyChangeEffect. The target is picked by behaviour type, effect id and role type. The
 * properties, change values and operators are each held as a single string. It implements
 * IVaryingExtensionRef by keeping one VaryingExtension in a private field.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable, NamedSubConfig("效果行为属性增加", "EffectPropertyChangeEffect")]
    public class EffectPropertyChangeEffectConfig : BattleEffectConfig, IVaryingExtensionRef
    {
        /// <summary>
        /// Defaults to EBehaviorType.SuperSkill.
        /// </summary>
        public readonly EBehaviorType effectType = EBehaviorType.SuperSkill;
        public readonly string skillIdAndPro;
        public readonly long TargetEffectId;
        public readonly EBattleRoleType roleType;
        public readonly bool isAdd;
        public readonly string EffectProperties;
        public readonly string ChangeValues;
        public readonly string Operators;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(EffectPropertyChangeEffect);
        }
        
        /// <summary>
        /// Starts as null. Unlike the readonly fields, it can be replaced at any time through the
        /// VaryingExtension setter.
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
