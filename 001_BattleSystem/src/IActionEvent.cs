using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 行为事件: something a behavior, bullet or effect sets off at its time, such as a skill.
    /// </summary>
    public interface IActionEvent
    {
        void OnEvent(BattleRole BattleRole, Dictionary<string, object> processData);
    }
}
