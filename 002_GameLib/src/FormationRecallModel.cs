using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Recalling teams from the map.
    /// </summary>
    public class FormationRecallModel : ModelBase
    {
        private static FormationRecallModel _instance;
        public static FormationRecallModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormationRecallModel();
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
