using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace BattleSystem
{
    /// <summary>
    /// No behaviour is added here beyond BattleSkill: the event does nothing.
    /// </summary>
    public class SummonSkill : BattleSkill
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole BattleRole, Dictionary<string, object> processData)
        {
        }
    }
}
