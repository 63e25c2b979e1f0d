using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 决策AI: named status checkers answer yes/no each tick, and a decision is taken when all of
    /// its positive statuses hold and none of its negative ones. Decisions are tried in the order
    /// they were added, so the first added has the highest priority.
    /// </summary>
    public abstract class AI
    {
        /// <summary>
        /// 状态检测器
        /// </summary>
        public interface IStatusChecker
        {
            bool Check();
        }

        /// <summary>
        /// 决策条件: the statuses that must hold (Positive) and those that must not (Negative).
        /// </summary>
        public class AICondition
        {
            public readonly List<string> Positive = new List<string>();
            public readonly List<string> Negative = new List<string>();
        }

        /// <summary>
        /// 决策完成回调
        /// </summary>
        public delegate void DecisionDoneCallBack();

        private readonly Dictionary<string, IStatusChecker> _checkers = new Dictionary<string, IStatusChecker>();
        private readonly List<string> _decisionNames = new List<string>();
        private readonly Dictionary<string, AICondition> _decisions = new Dictionary<string, AICondition>();
        private readonly Dictionary<string, DecisionDoneCallBack> _decisionEvents = new Dictionary<string, DecisionDoneCallBack>();
        private readonly Dictionary<string, bool> _status = new Dictionary<string, bool>();
        private string _decision;

        /// <summary>
        /// The decision taken by the last Update, or null when none holds.
        /// </summary>
        public string Decision
        {
            get { return _decision; }
        }

        /// <summary>
        /// A number in [0, 1) from the owner's random source.
        /// </summary>
        protected abstract double RandomNumber { get; }

        /// <summary>
        /// Sets (or replaces) the checker of a status. A status without a checker never holds.
        /// </summary>
        public void SetStatusChecker(string status, IStatusChecker checker)
        {
            _checkers[status] = checker;
        }

        /// <summary>
        /// Adds a decision with its condition; adding the same name again replaces the condition
        /// and keeps its place.
        /// </summary>
        public void AddDecisions(string decision, AICondition condition)
        {
            if (!_decisions.ContainsKey(decision))
            {
                _decisionNames.Add(decision);
            }
            _decisions[decision] = condition;
        }

        /// <summary>
        /// Adds a callback run by DoDecisionInfo when this decision is the one taken.
        /// </summary>
        public void AddDecisionInfoEvents(string decision, DecisionDoneCallBack callBack)
        {
            DecisionDoneCallBack old;
            _decisionEvents[decision] = _decisionEvents.TryGetValue(decision, out old) ? old + callBack : callBack;
        }

        /// <summary>
        /// Checks every status once and takes the first decision whose condition holds.
        /// </summary>
        public virtual void Update()
        {
            _status.Clear();
            _decision = null;
            for (int i = 0; i < _decisionNames.Count; i++)
            {
                AICondition condition = _decisions[_decisionNames[i]];
                if (_AllAre(condition.Positive, true) && _AllAre(condition.Negative, false))
                {
                    _decision = _decisionNames[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the callbacks of the decision taken by the last Update; nothing when none was taken.
        /// </summary>
        public virtual void DoDecisionInfo()
        {
            DecisionDoneCallBack callBack;
            if (_decision != null && _decisionEvents.TryGetValue(_decision, out callBack))
            {
                callBack();
            }
        }

        private bool _AllAre(List<string> statuses, bool value)
        {
            for (int i = 0; i < statuses.Count; i++)
            {
                if (_GetStatus(statuses[i]) != value)
                {
                    return false;
                }
            }
            return true;
        }

        // Each status is checked at most once per Update, however many decisions name it.
        private bool _GetStatus(string status)
        {
            bool value;
            if (_status.TryGetValue(status, out value))
            {
                return value;
            }
            IStatusChecker checker;
            value = _checkers.TryGetValue(status, out checker) && checker.Check();
            _status[status] = value;
            return value;
        }
    }
}
