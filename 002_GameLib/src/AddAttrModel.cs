using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Attribute bonuses from technology, buffs and buildings, and the values they give.
    /// </summary>
    public class AddAttrModel : ModelBase
    {
        private static AddAttrModel _instance;
        public static AddAttrModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AddAttrModel();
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
