using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The activities the server has opened, and each one's data.
    /// </summary>
    public class ActivityModel : ModelBase
    {
        private static ActivityModel _instance;
        public static ActivityModel Inst
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivityModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Drops the instance; the next Inst read starts from empty state.
        /// </summary>
        public override void Dispose()
        {
            _instance = null;
        }
    }
}
