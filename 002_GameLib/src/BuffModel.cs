using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The player's active buffs.
    /// </summary>
    public class BuffModel : ModelBase
    {
        private static BuffModel _instance;
        public static BuffModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BuffModel();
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
