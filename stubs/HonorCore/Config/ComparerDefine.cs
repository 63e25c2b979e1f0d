// Replacement of the HonorCore comparer definitions (outside framework): the enums a comparer config names.
namespace HonorCore.Config
{
    /// <summary>
    /// Names used by comparer configs: which role, which value, how two values combine and how
    /// the result is compared.
    /// </summary>
    public partial class ComparerDefine
    {
        /// <summary>Whose value is read.</summary>
        public enum EComparerTarget
        {
            Caster = 0,
            Target = 1,
        }

        /// <summary>Which value is read.</summary>
        public enum EComparerProperty
        {
            Zero = 0,
            One,
            Hp,
            MaxHp,
            RealMaxHp,
            MaxTroops,
            Rage,
            RageReply,
            MoveSpeed,
            Level,
            Hit,
            Dodge,
            Crit,
            Tenacity,
            ChiefAttack,
            ChiefDefense,
            Camp,
            ArmsType,
            NumbersOfGain,
            NumbersOfDebuff,
            NumbersOfMyTeam,
            NumbersOfEnemyTeam,
            SceneEventParam,
        }

        /// <summary>How the two values combine.</summary>
        public enum EOperator
        {
            Add = 0,
            Sub,
            Mul,
            Div,
            Mod,
        }

        /// <summary>How the combined value is compared with the config's value.</summary>
        public enum EComparer
        {
            Equal = 0,
            NoEqual,
            MoreThan,
            LessThan,
            MoreThanOrEqual,
            LessThanOrEqual,
        }
    }
}
