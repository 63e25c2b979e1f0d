using HonorCore.Mathlib;
using System.Collections.Generic;

namespace BattleSystem
{
    // 技能施放Buff
    public class SkillCastEffect : BattleEffect
    {
        #region 构造

        public SkillCastEffect(long id) : base(id) { }
        public SkillCastEffect() { }

        #endregion

        #region 属性

        public bool IsCoverPos;

        /// <summary>
        /// 技能
        /// </summary>
        public List<BattleSkill> skills = new List<BattleSkill>();

        #endregion

        #region 方法

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="args"></param>
        public override void SetData(params object[] args)
        {
            base.SetData(args);

            SkillCastEffectConfig data = (SkillCastEffectConfig)args[0];
            IsCoverPos = data.IsCoverPos;
            // Skills are appended, so calling SetData twice leaves the skills of both configs in
            // the list.
            for (int i = 0; i < data.CasterSkills.Length; i++)
                skills.Add(data.CasterSkills[i].GetObject());
        }

        /// <summary>
        /// 结合
        /// </summary>
        /// <param name="target"></param>
        public override bool OnTrigger(BattleRole target)
        {
            // A zero duration refuses the trigger without consulting the base rules.
            if (duration == 0)
                return false;

            return base.OnTrigger(target);
        }

        /// <summary>
        /// 结束
        /// </summary>
        /// <param name="target"></param>
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);

            BattleRole role = Caster;

            // With IsCoverPos the skills come from a DummyRole built from the caster and given the
            // target's position and facing. The Direction setter ignores a zero vector, so a
            // target with zero direction leaves the dummy's own facing unchanged.
            if (IsCoverPos)
            {
                role = new DummyRole();
                ((DummyRole)role).Init(Caster, ProcessData);
                role.position = target.position;
                role.Direction = target.Direction;
            }

            for (int i = 0; i < skills.Count; i++)
            {
                skills[i].OnEvent(role, ProcessData);
            }
        }

        #endregion
    }
}
