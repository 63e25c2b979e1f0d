using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Which features are open, from FuncOpenConfig and the player's progress.
    /// </summary>
    public class FunctionModel : ModelBase
    {
        private static FunctionModel _instance;
        public static FunctionModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FunctionModel();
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
