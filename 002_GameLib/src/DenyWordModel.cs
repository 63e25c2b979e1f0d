using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Words that names and chat must not contain.
    /// </summary>
    public class DenyWordModel : ModelBase
    {
        private static DenyWordModel _instance;
        public static DenyWordModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DenyWordModel();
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
