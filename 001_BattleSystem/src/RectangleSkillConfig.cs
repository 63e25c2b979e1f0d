/*
 * Holds the readonly rectangle size and the effect and bullet delay settings of a rectangle skill,
 * and copies them onto a new RectangleSkill. GetObject creates the skill and calls SetData.
 * SetData fills the shared fields through the base class first, then the rectangle ones.
 */
using System.Runtime.CompilerServices;
using HonorCore.Mathlib;

namespace BattleSystem
{
    public class RectangleSkillConfig: EffectSkillConfig
    {
        public readonly double width;

        public readonly double length;

        public readonly bool isEffectDelay;
        
        public readonly int allEffectDelay;

        //第一阶段延迟长度
        public readonly double delayDistance;
        
        public readonly bool isBulletDelay;
        
        public readonly int allBulletDelay;

        //第二阶段延迟长度
        public readonly double delayDistance2;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override BattleSkill GetObject() {
            var rw = new RectangleSkill();
            SetData(rw);
            return rw;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void SetData(BattleSkill battleSkill) {
            base.SetData(battleSkill);

            // The cast throws InvalidCastException if the skill passed in is not a RectangleSkill.
            var rw = (RectangleSkill)battleSkill;
            rw.width = width;
            rw.length = length;

            rw.isEffectDelay = isEffectDelay;

            rw.allEffectDelay = allEffectDelay;
            
            rw.delayDistance = delayDistance;

            rw.isBulletDelay = isBulletDelay;

            rw.allBulletDelay = allBulletDelay;

            rw.delayDistance2 = delayDistance2;
        }
    }
}
