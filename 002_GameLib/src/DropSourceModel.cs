using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Where an item can be obtained.
    /// </summary>
    public class DropSourceModel : ModelBase
    {
        private static DropSourceModel _instance;
        public static DropSourceModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DropSourceModel();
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
