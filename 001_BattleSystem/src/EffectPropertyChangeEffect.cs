/*
 * Lets an effect temporarily replace the config of another effect on the target with a modified
 * copy. SetData splits three '^'-separated lists that pair a property name, a new value and an
 * operator by index. OnStart finds the target effect's config through the target's behavior of
 * effectType, deep-copies it, applies each change to the copy and registers it in
 * target.ReplaceEffectsConfigs under the original id. OnEnd removes that entry again.
 */
using HonorCore;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;

namespace BattleSystem
{
    public class EffectPropertyChangeEffect : BattleEffect
    {
        public long targetEffectId;
        public string[] effectProperties;
        public string[] changeValues;
        public string[] operators;
        private BattleEffectConfig _targetEffectConfig;
        private VaryingExtension _ex;
        EBehaviorType effectType;

    public EffectPropertyChangeEffect(long id) : base(id)
        {
        }
        
        public EffectPropertyChangeEffect()
        {
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var config = (EffectPropertyChangeEffectConfig)args[0];
            targetEffectId = config.TargetEffectId;
            // Example: properties "a^b" with values "10^2" pair a with 10 and b with 2, each with
            // the operator at the same index.
            effectProperties = config.EffectProperties.Split('^');
            changeValues = config.ChangeValues.Split('^');
            operators = config.Operators.Split('^');

            _ex = config.VaryingExtension;
            effectType = config.effectType;
            // OnStart indexes all three arrays with the same i, so their lengths must match; a
            // mismatch is reported together with the config id.
            bool valueCheck = effectProperties.Length == changeValues.Length && changeValues.Length == operators.Length;

            if (!valueCheck)
                Log.Assert(valueCheck, "修改的属性名称数量(EffectProperties)属性值数量(ChangeValues)是否加算数量（Operators）不一致！ id : " + config.id);
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            _targetEffectConfig =
                (target.behaviors[effectType] as BattleBehavior).GetEffectById(targetEffectId);

            // If no config is found, no replacement is registered, and OnEnd skips removal because
            // _targetEffectConfig stays null.
            if (_targetEffectConfig == null)
            {
                return;
            }
            
            // Changes go into a deep copy, so the original config is left untouched and removing
            // the entry restores it.
            BattleEffectConfig config = ConfigUtils.DeepCopy<BattleEffectConfig>(_targetEffectConfig);
            
            for (int i = 0; i < effectProperties.Length; i++)
            {
                var configValue = ConfigUtils.GetConfigValue(config, effectProperties[i]);
                // The new value is parsed to the runtime type of the current field value, so that
                // the operator combines values of the same type.
                var newValue = ConfigManager.ParseConfigField(config, changeValues[i], configValue.GetType(), _ex);
                // Enum.Parse throws if the operator name is not a member of OperatorCode.
                var opera = System.Enum.Parse(typeof(OperatorUtils.OperatorCode), operators[i]);
                if (opera is OperatorUtils.OperatorCode)
                {
                    ConfigUtils.SetConfigValue(config, effectProperties[i],
                        ConfigUtils.ConfigOperator(configValue,newValue,((OperatorUtils.OperatorCode)opera)));
                }
            }

            // The copy is keyed by the original effect id, so lookups by that id find the modified
            // config.
            target.ReplaceEffectsConfigs.Add(_targetEffectConfig.id, config);
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            if (_targetEffectConfig != null)
                target.ReplaceEffectsConfigs.Remove(_targetEffectConfig.id);
        }
    }
}
