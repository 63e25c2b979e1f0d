// Stand-in for HonorFore's AsyncCombiner (HonorFore.Asset): waits for several loads (one handle each)
// and then makes its completion calls.
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.App;

namespace HonorFore.Asset
{
    /// <summary>
    /// The completion calls are made once every handle made so far has finished. Loads here finish
    /// before their callers go on, so the check waits for the next frame: the handles made in the
    /// same burst are all counted. Calls added after they were made wait for the next completion.
    /// </summary>
    public partial class AsyncCombiner
    {
        /// <summary>One awaited load; Finish says it is done (again: no effect).</summary>
        public partial class AsyncHandle
        {
            private readonly AsyncCombiner _combiner;
            private bool _finished;

            internal AsyncHandle(AsyncCombiner combiner)
            {
                _combiner = combiner;
            }

            public void Finish()
            {
                if (!_finished)
                {
                    _finished = true;
                    _combiner.HandleFinished();
                }
            }
        }

        private readonly List<CallBack> _calls = new List<CallBack>();
        private int _open;
        private bool _checking;

        public AsyncHandle CreateAsyncHandle()
        {
            _open++;
            return new AsyncHandle(this);
        }

        public void AddCompletionCall(CallBack call)
        {
            if (call != null)
            {
                _calls.Add(call);
            }
        }

        private void HandleFinished()
        {
            _open--;
            if (_open == 0 && !_checking)
            {
                _checking = true;
                NextFrame.Call(Check);
            }
        }

        private void Check()
        {
            _checking = false;
            if (_open > 0)
            {
                return;
            }
            CallBack[] calls = _calls.ToArray();
            _calls.Clear();
            foreach (CallBack call in calls)
            {
                call();
            }
        }
    }
}
