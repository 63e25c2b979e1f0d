using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// City defence: upgrades, garrison and defending teams.
    /// </summary>
    public class CityDefenceModel : ModelBase
    {
        private static CityDefenceModel _instance;
        public static CityDefenceModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CityDefenceModel();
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
