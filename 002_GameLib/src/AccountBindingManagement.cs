using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Account binding state: the platforms an account can be bound to and which are bound.
    /// </summary>
    public class AccountBindingManagement : ModelBase
    {
        private static AccountBindingManagement _instance;
        public static AccountBindingManagement Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AccountBindingManagement();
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
