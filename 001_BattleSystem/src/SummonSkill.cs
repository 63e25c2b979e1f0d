using DataModel;
using System.Runtime.CompilerServices;
namespace BattleSystem
{
    /// <summary>
    /// No behaviour is added here beyond BattleSkill.
    /// </summary>
    public class SummonSkill : BattleSkill
    {
    }
}
