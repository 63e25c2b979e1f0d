/*
 * Base class for a role's timed states, such as standing, moving or casting. Events are registered
 * at time points and stored two ways: in a per-time list, and in a sorted list of the distinct
 * times. OnActivity fires them when it is called with a matching time. The lifecycle hooks
 * OnStart, OnUpdate, OnEnd, OnRefresh, OnInterrupt and Check are empty or return fixed defaults,
 * so subclasses supply the real behaviour. Elapsed-time counters come from RoleObject.BattleTimer.
 */
using System;
using System.Collections.Generic;
using HonorCore.Ref;

namespace BattleSystem
{
    /// <summary>
    /// 角色的状态，如站立，行走，施法等
    /// </summary>
    public abstract class Behavior : RoleObject.BattleTimer
    {
        // 触发效果的中间值序列
        protected readonly List<double> _awakeTimes;
        /// <summary>
        /// Maps each registered time to the events that fire at it; the key must exactly equal the
        /// time later passed to OnActivity.
        /// </summary>
        protected readonly Dictionary<double, List<IActionEvent>> _awakeEvents;

        protected Dictionary<string, object> processData = null;

        /// <summary>
        /// Stored unscaled; the Duration getter applies timeScale.
        /// </summary>
        private double _duration = 0;

        public double timeScale = 1;
        /// <summary>
        /// buffer长度，也是一次性动作的结束时间
        /// </summary>
        public virtual double Duration { get { return _duration * timeScale; } set { _duration = value; } }

        public List<double> AwakeTimes { get { return _awakeTimes; } }

        protected Behavior()
        {
            _awakeTimes = new List<double>();
            _awakeEvents = new Dictionary<double, List<IActionEvent>>();
        }

        /// <summary>
        /// 添加行为事件
        /// </summary>
        /// <param name="time"></param>
        /// <param name="eEvent"></param>
        public void AddActionEvent(double time, IActionEvent eEvent)
        {
            List<IActionEvent> list;
            if (_awakeEvents.TryGetValue(time, out list))
            {
                list.Add(eEvent);
            }
            else
            {
                list = new List<IActionEvent>();
                list.Add(eEvent);
                _awakeEvents[time] = list;
                // Only a new time is appended and the list re-sorted, so AwakeTimes holds each
                // distinct time once, in ascending order.
                AwakeTimes.Add(time);
                AwakeTimes.Sort();
            }
        }

        /// <summary>
        /// 移除行为事件
        /// </summary>
        /// <param name="time"></param>
        public void RemoveActionEvent(double time)
        {
            // Drops every event at this time together; an unknown time leaves both collections
            // unchanged.
            _awakeEvents.Remove(time);
            AwakeTimes.Remove(time);
        }

        /// <summary>
        /// 当开始行为时调用
        /// </summary>
        public virtual void OnStart(BattleRole role)
        {
        }

        /// <summary>
        /// 持续行为每帧调用
        /// </summary>
        public virtual void OnActivity(BattleRole BattleRole, double time)
        {
            List<IActionEvent> list;
            if (_awakeEvents.TryGetValue(time, out list))
            {
                // The count is read once, so events added to this same list while it runs wait for
                // a later call.
                for (int i = 0, len = list.Count; i < len; ++i)
                {
                    list[i].OnEvent(BattleRole, processData);
                    // After each event runs, a BehaviorActivity dispatch carries that event's
                    // index in the list.
                    BattleRole.DispatchEvent(ERoleEvent.BehaviorActivity, i, this);
                }
            }
        }

        public virtual bool OnUpdate(BattleRole role)
        {
            return true;
        }

        /// <summary>
        /// 当行为结束时调用
        /// </summary>
        public virtual void OnEnd(BattleRole role)
        {
        }

        public virtual void OnRefresh(BattleRole role, Behavior incomingBehavior)
        {
        }

        /// <summary>
        /// 当行为被打断时调用
        /// </summary>
        public virtual bool OnInterrupt(Behavior incomingBehavior, BattleRole role)
        {
            return false;
        }

        public virtual bool Check(BattleRole role)
        {
            return true;
        }
    }
}
