using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Jumps to a feature's window from tips, tasks and drop sources.
    /// </summary>
    public class FunctionGuide : ModelBase
    {
        private static FunctionGuide _instance;
        public static FunctionGuide Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FunctionGuide();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Drops the instance; the next Instance read starts from empty state.
        /// </summary>
        public override void Dispose()
        {
            _instance = null;
        }
    }
}
