// Replacement of the HonorCore value operators (outside framework): how a change combines with a value.
namespace HonorCore.Misc
{
    public static partial class OperatorUtils
    {
        /// <summary>
        /// How a change value combines with the current value (see ConfigUtils.ConfigOperator).
        /// Tables name a member by its name or number.
        /// </summary>
        public enum OperatorCode
        {
            /// <summary>The change value replaces the current one.</summary>
            Replace = 0,
            /// <summary>current + change (strings and non-numeric lists: appended).</summary>
            Add = 1,
            /// <summary>current - change.</summary>
            Sub = 2,
            /// <summary>current * change.</summary>
            Mul = 3,
            /// <summary>current / change.</summary>
            Div = 4,
        }
    }
}
