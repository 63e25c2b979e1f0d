using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// City flourish: the value and what raises it.
    /// </summary>
    public class FlourishModel : ModelBase
    {
        private static FlourishModel _instance;
        public static FlourishModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FlourishModel();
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
