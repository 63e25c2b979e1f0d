/*
 * For a Chief role, scales each configured value by the role's troop count when the effect starts.
 * Each scaled value is added to the matching property of self, either as a buff factor or as a
 * base property.
 */
using UnityEngine;

namespace BattleSystem
{
    /// <summary>
    /// 根据目标部队个数，增加属性
    /// </summary>
    public class TroopCountTrriggerEffect : BattleEffect
    {
        //属性
        public ERoleProperty[] propertys;
        //数值
        public double[] values;
        //为真时加到加成系数，否则加到基础属性
        public bool[] isMul;
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            TroopCountTrriggerEffectConfig effectConfig =
                (TroopCountTrriggerEffectConfig)args[0];
            this.propertys = effectConfig.propertys;
            // Cloned because OnStart multiplies values in place, which keeps the config's array
            // unchanged.
            this.values = (double[])effectConfig.values.Clone();
            this.isMul = effectConfig.isMul;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            if (target.Data.battleRoleType == EBattleRoleType.Chief)
            {
                int troopCount = target.mTroops.Length;
                // For example, a value of 5 with 3 troops becomes 15.
                for (int i = 0; i < values.Length; i++)
                    values[i] *= troopCount;

                // values and isMul are read at each property's index, so they need at least as
                // many entries as propertys.
                for (int i = 0; i < propertys.Length; i++)
                    if (isMul[i])
                        self.Data.AddBuffFactor(propertys[i], values[i]);
                    else
                        self.Data.AddBaseProperty(propertys[i], values[i]);
            }
            // Set for every role type, whether or not the bonus was added.
            isDisperse = true;
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);

        }
    }
}
