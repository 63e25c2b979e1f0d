/*
 * Temporarily rewrites fields of one skill's config while the effect is active. SetData splits
 * three '^'-separated strings into parallel arrays of field names, new values and operator names.
 * OnStart finds the skill by id in the behavior chosen by skillType, builds a modified deep copy
 * of its config and applies it to the skill. OnEnd applies the saved original config back.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Ref;
using System;

namespace BattleSystem
{
    public class SkillPropertyChangeEffect : BattleEffect
    {
        /// <summary>
        /// 技能ID
        /// </summary>
        public long targetSkillId;
        /// <summary>
        /// 想要修改的技能属性。数组
        /// </summary>
        public string[] skillProperties;
        /// <summary>
        /// 修改后的属性数值。数组
        /// </summary>
        public string[] changeValues;
        /// <summary>
        /// 属性修改中的操作。如:乘法，和法，替换
        /// </summary>
        public string[] operators;
        /// <summary>
        /// 目标技能
        /// </summary>
        private BattleSkill _targetSkill;
        /// <summary>
        /// 原始数据
        /// </summary>
        private BattleSkillConfig _originConfig;
        /// <summary>
        /// 拓展字段。可表示array（^）的拓展
        /// </summary>
        private VaryingExtension _ex;

        private EBehaviorType skillType;
        public SkillPropertyChangeEffect(long id) : base(id) { }
        public SkillPropertyChangeEffect() { }
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            SkillPropertyChangeEffectConfig config = (SkillPropertyChangeEffectConfig)args[0];
            targetSkillId = config.TargetSkillId;
            skillProperties = config.SkillProperties.Split('^');
            changeValues = config.ChangeValues.Split('^');
            operators = config.Operators.Split('^');
            _ex = config.VaryingExtension;
            this.skillType = config.skillType;
            // The i-th name, value and operator belong together, so all three arrays must have the
            // same length; for "A^B", each needs two entries. A mismatch is only logged through
            // Log.Assert.
            bool result = skillProperties.Length == changeValues.Length && changeValues.Length == operators.Length;
            if (!result)
                Log.Assert(result, "修改的属性名称数量(EffectProperties)属性值数量(ChangeValues)是否加算数量（Operators）不一致！ id : " + config.id);
        }

        public override void OnStart(BattleRole role)
        {
            base.OnStart(role);
            this._targetSkill = (role.behaviors[this.skillType] as BattleBehavior).GetSkillById(targetSkillId);
            if (_targetSkill != null)
            {
                // Changes are made on a deep copy, so the skill's original config object stays
                // unchanged and can be restored in OnEnd.
                BattleSkillConfig config = ConfigUtils.DeepCopy(_targetSkill.Config);
                object origin;
                object value;
                for (int i = 0; i < skillProperties.Length; i++)
                {
                    // The field is read by name via reflection, and the new value is parsed into
                    // that field's runtime type before the operator combines the old and new
                    // values.
                    origin = config.GetType().GetField(skillProperties[i]).GetValue(config);
                    value = ConfigManager.ParseConfigField(config, changeValues[i], origin.GetType(), this._ex);
                    // Enum.Parse throws on a name that is not an OperatorCode member.
                    object op = Enum.Parse(typeof(HonorCore.Misc.OperatorUtils.OperatorCode), operators[i]);
                    if (op is HonorCore.Misc.OperatorUtils.OperatorCode)
                    {
                        //数据写回
                        ConfigUtils.SetConfigValue(config, skillProperties[i], ConfigUtils.ConfigOperator(origin, value, (HonorCore.Misc.OperatorUtils.OperatorCode)op));
                    }
                }
                _originConfig = _targetSkill.Config;
                config.SetData(_targetSkill);
            }
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            if (_targetSkill != null)
                _originConfig.SetData(_targetSkill);
        }
    }
}
