// Stand-in for Unity's Coroutine (UnityEngine): a running coroutine; yielding it waits for its end.
using System.Collections;

namespace UnityEngine
{
    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        /// <summary>Finished or stopped.</summary>
        internal bool m_Done;
        /// <summary>What it waits for (the value it yielded last).</summary>
        internal object m_Wait;
        /// <summary>The frame (Time.frameCount) in which it yielded.</summary>
        internal int m_YieldFrame;
        /// <summary>The scheduler phase count at the yield (a WaitForEndOfFrame resumes in a later phase).</summary>
        internal int m_YieldSerial;
        /// <summary>For WaitForSeconds: the Time.time (or realtime) at which it resumes.</summary>
        internal float m_ResumeTime;
        /// <summary>The coroutine it runs as a nested one (a yielded IEnumerator), while that runs.</summary>
        internal Coroutine m_Nested;
        /// <summary>The coroutine that yielded this one as a nested IEnumerator.</summary>
        internal Coroutine m_Parent;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
        }
    }
}
