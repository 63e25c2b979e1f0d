/*
 * A buff that changes a target's properties for its duration. SetData copies parallel arrays from
 * BuffEffectConfig and checks their lengths. OnStart adds a flat value plus caster-stat scaling
 * into buffDeltaValues for each property, then applies that delta to either the base value or the
 * buff factor, and OnEnd subtracts the stored deltas. When a stackable buff is covered, OnCover
 * copies the accumulated deltas and the layer count into the incoming instance, so that instance
 * carries them forward.
 */
using System.Runtime.CompilerServices;

namespace BattleSystem
{   
   public class BuffEffect : BattleEffect
   {
        public ERoleProperty[] properties = null; // 角色属性序号的数组
        public double[] propertyValues = null; // 属性对应的值
        public bool[] isMults = null; // 属性对应的值是否是基于乘法的

        public ERoleProperty[] casterProperties = null; //提供属性加成对象属性
        public double[] casterPropertyValues = null; // 施法者属性加成效果

        public bool isStackable; // buff是否可叠加状态
        public int maxLayers; // Buff可叠加次数
        /// <summary>
        /// Holds one entry per property: the total delta currently applied, which OnEnd reverses.
        /// </summary>
        public double[] buffDeltaValues = null; // 根据属性配置确定属性增减的增量

        /// <summary>
        /// This class raises it only on the incoming instance inside OnCover.
        /// </summary>
        public int currentLayers; // 当前叠加次数
        public bool isCanUse; // 记录攻击概率是否生效

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BuffEffect(long id) : base(id) { }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BuffEffect() { }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            BuffEffectConfig config = (BuffEffectConfig)args[0];

            properties = config.Properties;
            propertyValues = config.PropertyValues;
            isMults = config.IsMults;
            casterProperties = config.CasterProperties;
            casterPropertyValues = config.CasterPropertyValues;
            isStackable = config.IsStackable;
            maxLayers = config.MaxLayers;

            // The three per-property arrays are walked in parallel. Checking their lengths here
            // keeps the later loops in range, and a null array throws NullReferenceException.
            int count = properties.Length;
            if (propertyValues.Length != count)
            {
                throw new System.Exception("BuffEffect's arguments don't have the same length! id :" + ID);
            }
            
            if (isMults.Length != count)
            {
                throw new System.Exception("BuffEffect's arguments don't have the same length! id :" + ID);
            }

            if (casterPropertyValues.Length != casterProperties.Length)
            {
                throw new System.Exception("BuffEffect's arguments don't have the same length! id :" + ID);
            }
            // Every SetData call resets this to zeros, so a fresh instance starts with no applied
            // delta.
            buffDeltaValues = new double[count];
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            DoChangeProperties(target);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoChangeProperties(BattleRole target)
        {
            // One roll per application decides for every property at once. OnCover also reads the
            // result.
            isCanUse = CheckProbability(target);

            for (int i = 0; i < properties.Length; i++)
            {
                // A maxLayers of 0 means unlimited. When the roll fails or the cap is reached, no
                // increment is added, but the accumulated delta below is still applied.
                if (isCanUse && (maxLayers == 0 || currentLayers < maxLayers))
                {
                    buffDeltaValues[i] += propertyValues[i];
                    for (int p = 0; p < casterProperties.Length; p++)
                    {
                        // Uses the caster's buffed stat. Example: flat 10, caster property 100 and
                        // scale 0.05 give a delta of 15.
                        buffDeltaValues[i] += Caster.Data[casterProperties[p]] * casterPropertyValues[p];
                    }
                }
                // The full accumulated delta is applied, not just this call's increment. With 15
                // copied in through OnCover and a new 15 added, 30 goes to the target.
                if (!isMults[i])
                {
                    target.Data.AddBaseProperty(properties[i], buffDeltaValues[i]);
                }
                else
                {
                    target.Data.AddBuffFactor(properties[i], buffDeltaValues[i]);
                }
            }

            target.DispatchEvent(EBattleRoleEvent.RoleBuffed, this, Caster);
            // A zero realDuration marks the effect for dispersal right after it applies, and OnEnd
            // then skips the reversal, so instant buffs leave their changes in place.
            if (realDuration == 0)
                isDisperse = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            if (realDuration == 0)
            {
                return;
            }
            // A length mismatch skips the reversal entirely, leaving any applied deltas on the
            // target.
            if (propertyValues.Length != properties.Length)
            {
                return;
            }
            if (isMults.Length != properties.Length)
            {
                return;
            }
            if (casterPropertyValues.Length != casterProperties.Length)
            {
                return;
            }
            for (int i = 0; i < properties.Length; i++)
            {
                if (!isMults[i])
                {
                    target.Data.AddBaseProperty(properties[i], -buffDeltaValues[i]);
                }
                else
                {
                    target.Data.AddBuffFactor(properties[i], -buffDeltaValues[i]);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnCover(Effect incomingEffect)
        {
            // The incoming effect must be a BuffEffect with at least as many delta slots;
            // otherwise a stackable cover fails in the copy loop.
            var config = (incomingEffect as BuffEffect);
            // A non-stackable buff transfers nothing, so the incoming instance starts from zero
            // deltas and layers.
            if (!isStackable)
            {
                return true;
            }

            for (int i = 0; i < buffDeltaValues.Length; i++)
            {
                config.buffDeltaValues[i] = buffDeltaValues[i];
            }

            config.currentLayers = currentLayers;
            // The layer count advances only when a cap is set. Example: maxLayers 3, currentLayers
            // 2 and a successful roll hand 3 to the incoming buff, and from then on its
            // DoChangeProperties adds no further increment.
            if (maxLayers != 0 && currentLayers < maxLayers && isCanUse)
                config.currentLayers += 1;

            return true;
        }
    }
}
