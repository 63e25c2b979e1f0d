// Stand-in for Unity's coroutine and delayed-call scheduler (UnityEngine): steps each running
// coroutine when what it yielded is over (null: the next frame; WaitForSeconds: game time;
// WaitForEndOfFrame: the end of the frame; a Coroutine or IEnumerator: its end; an
// AsyncOperation: done at once), and makes the InvokeRepeating calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static partial class CoroutineRunner
    {
        internal enum Phase
        {
            Update,
            EndOfFrame
        }

        private sealed partial class Invocation
        {
            internal MonoBehaviour Owner;
            internal string MethodName;
            internal float Due;
            internal float RepeatRate;
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        /// <summary>Counts the phases run, to know whether a coroutine yielded before a phase began.</summary>
        private static int s_PhaseSerial;

        internal static void Reset()
        {
            s_Running.Clear();
            s_Invokes.Clear();
            s_PhaseSerial = 0;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            s_Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        private static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Lifecycle.Report(e);
                more = false;
            }
            if (coroutine.m_Done)
            {
                return;
            }
            if (!more)
            {
                Finish(coroutine);
                return;
            }
            object wait = coroutine.m_Routine.Current;
            coroutine.m_Wait = wait;
            coroutine.m_YieldFrame = Time.frameCount;
            coroutine.m_YieldSerial = s_PhaseSerial;
            WaitForSeconds seconds = wait as WaitForSeconds;
            if (seconds != null)
            {
                coroutine.m_ResumeTime = Time.time + seconds.m_Seconds;
            }
            IEnumerator nested = wait as IEnumerator;
            if (nested != null)
            {
                Coroutine inner = new Coroutine(coroutine.m_Owner, nested, null);
                inner.m_Parent = coroutine;
                coroutine.m_Nested = inner;
                s_Running.Add(inner);
                Step(inner);
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.m_Done = true;
            s_Running.Remove(coroutine);
            Coroutine parent = coroutine.m_Parent;
            if (parent != null && !parent.m_Done)
            {
                parent.m_Nested = null;
                Step(parent);
            }
            foreach (Coroutine waiting in s_Running.ToArray())
            {
                if (!waiting.m_Done && waiting.m_Nested == null && waiting.m_Wait == coroutine)
                {
                    Step(waiting);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine, Phase phase)
        {
            if (coroutine.m_Nested != null)
            {
                return false;
            }
            object wait = coroutine.m_Wait;
            if (wait is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame && coroutine.m_YieldSerial < s_PhaseSerial;
            }
            if (phase != Phase.Update || Time.frameCount <= coroutine.m_YieldFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= coroutine.m_ResumeTime;
            }
            Coroutine other = wait as Coroutine;
            // Any other yielded object, such as WaitForFixedUpdate or an AsyncOperation, resumes
            // in the Update phase of the next frame, unlike Unity, which waits for the physics
            // step or for the operation to finish.
            return other == null || other.m_Done;
        }

        /// <summary>Steps the coroutines whose wait is over (phase Update: after Update; EndOfFrame: last).</summary>
        internal static void RunPhase(Phase phase)
        {
            s_PhaseSerial++;
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (!coroutine.m_Done && IsReady(coroutine, phase))
                {
                    Step(coroutine);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.m_Owner == owner)
            {
                End(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (coroutine.m_Owner == owner && coroutine.m_Routine == routine)
                {
                    End(coroutine);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (coroutine.m_Owner == owner && coroutine.m_MethodName == methodName)
                {
                    End(coroutine);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (coroutine.m_Owner == owner)
                {
                    End(coroutine);
                }
            }
        }

        private static void End(Coroutine coroutine)
        {
            for (Coroutine c = coroutine; c != null && !c.m_Done; c = c.m_Nested)
            {
                c.m_Done = true;
                s_Running.Remove(c);
            }
        }

        // ---- delayed calls ---------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            s_Invokes.Add(new Invocation { Owner = owner, MethodName = methodName, Due = Time.time + time, RepeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            s_Invokes.RemoveAll(i => i.Owner == owner && (methodName == null || i.MethodName == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return s_Invokes.Exists(i => i.Owner == owner && i.MethodName == methodName);
        }

        /// <summary>Makes the calls that are due; a repeating one is due again repeatRate later.</summary>
        internal static void RunInvokes()
        {
            foreach (Invocation invocation in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(invocation) || invocation.Due > Time.time)
                {
                    continue;
                }
                if (invocation.RepeatRate > 0f)
                {
                    invocation.Due += invocation.RepeatRate;
                }
                else
                {
                    s_Invokes.Remove(invocation);
                }
                if (invocation.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(invocation);
                    continue;
                }
                Lifecycle.CallByName(invocation.Owner, invocation.MethodName, null);
            }
        }
    }
}
