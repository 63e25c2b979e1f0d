using HonorCore.Enent;

namespace BattleSystem
{
    //生命比例触发buff效果
    public class HpPerTriggerEffect : BattleEffect
    {
        /// <summary>
        /// 触发buff效果的生命间隔
        /// </summary>
        private double HpCd;
        /// <summary>
        /// 是否为百分比
        /// </summary>
        private bool isPer;
        /// <summary>
        /// 要增加的属性
        /// </summary>
        private ERoleProperty addProp;
        /// <summary>
        /// 增加的属性是否为比例
        /// </summary>
        private bool isPropPer;
        /// <summary>
        /// 增加的值
        /// </summary>
        private double value;
        /// <summary>
        /// 结束时是否取消增益
        /// </summary>
        private bool overBack;
        /// <summary>
        /// 当前的值
        /// </summary>
        private double nowValue;
        /// <summary>
        /// 已经增加过的数值
        /// </summary>
        private double hadAddValue;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var data = (HpPerTriggerEffectConfig)args[0];
            HpCd = data.HpCd;
            isPer = data.isPer;
            addProp = data.addProp;
            isPropPer = data.isPropPer;
            value = data.value;
            overBack = data.overBack;
        }
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // Health is measured as a fraction of MaxHp when isPer is set, otherwise as raw HP.
            nowValue = isPer ? self.Data[ERoleProperty.Hp]/self.Data[ERoleProperty.MaxHp] : self.Data[ERoleProperty.Hp];
            hadAddValue = 0;
            self.AddEvent(EBattleRoleEvent.RoleDamaged, RoleDamaged); 
        }
        private void RoleDamaged(params object[] args)
        {
            double nowhp = isPer ? self.Data[ERoleProperty.Hp] / self.Data[ERoleProperty.MaxHp] : self.Data[ERoleProperty.Hp];
            // Counts whole HpCd steps lost since the last grant. Example: HpCd 0.1, from 0.9 to
            // 0.65 gives steps = 2; the 0.05 left over is dropped.
            int steps = (int)((nowValue - nowhp) / HpCd);
            // Healing gives negative steps, so bonuses are only ever added, never taken back here.
            if (steps <= 0)
                return;

            // Set only after a grant, so losses smaller than one step add up across hits.
            nowValue = nowhp;

            if (isPropPer)
                self.Data.AddBuffFactor(addProp, value * steps);
            else
                self.Data.AddBaseProperty(addProp, value * steps);

            // The running total lets OnEnd undo every grant with one call.
            hadAddValue += value*steps;
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            self.RemoveEvent(EBattleRoleEvent.RoleDamaged, RoleDamaged);
            // When overBack is false the bonuses stay after the effect ends.
            if (overBack)
            {
                if (isPropPer)
                    self.Data.AddBuffFactor(addProp, -hadAddValue);
                else
                    self.Data.AddBaseProperty(addProp, -hadAddValue);
            }
        }

    }
}
