using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Hero stage cell activation.
    /// </summary>
    public class ActiveStageCellModel : ModelBase
    {
        private static ActiveStageCellModel _instance;
        public static ActiveStageCellModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActiveStageCellModel();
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
