/*
 * Tells whether a role may use its plain attack or its super skill, depending on the type given at
 * construction.
 */
namespace BattleSystem
{
    class SkillUsableChecker : AI.IStatusChecker
    {
        private readonly uint NOTSUPERSKILL = 0;
        private BattleRole role;
        private eSkillType type;
        /// <summary>
        /// Rewritten with the role's super skill behavior on each SuperSkill check. The Attack path
        /// does not use it.
        /// </summary>
        private BattleBehavior checkBehavior;

        public enum eSkillType
        {
            Attack,
            SuperSkill
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SkillUsableChecker(BattleRole role, eSkillType type)
        {
            this.role = role;
            this.type = type;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Check()
        {
            eSkillType rType = type;
            switch (rType)
            {
                case eSkillType.Attack:
                    // The plain attack counts as usable whenever the role is not running any
                    // BattleBehavior.
                    return !(role.CurrentBehavior is BattleBehavior);
                case eSkillType.SuperSkill:
                    checkBehavior = role.behaviors[EBehaviorType.SuperSkill] as BattleBehavior;
                    // Rage must be at least the skill's cost: with cost 100, rage 100 passes and
                    // 99 fails. A role without a super skill never has it ready.
                    if (checkBehavior == null || !(role.Data[ERoleProperty.Rage] >= checkBehavior.rageCost))
                    {
                        return false;
                    }
                    // Even with enough rage, the skill stays blocked while StatusCheckMore reports
                    // true for NOTSUPERSKILL.
                    return !role.StatusCheckMore(NOTSUPERSKILL);
                default:
                    return false;
            }
        }
    }
}
