using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Heroes dispatched to buildings.
    /// </summary>
    public class BuildingDispatchModel : ModelBase
    {
        private static BuildingDispatchModel _instance;
        public static BuildingDispatchModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BuildingDispatchModel();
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
