using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The player's dragon crystals.
    /// </summary>
    public class CrystalManager : ModelBase
    {
        private static CrystalManager _instance;
        public static CrystalManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CrystalManager();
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
