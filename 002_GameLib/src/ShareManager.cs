using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// The player's shares of the day; a share pays an award while ShareCount is below the
    /// ShareAwardConfig count.
    /// </summary>
    public class ShareManager
    {
        private static ShareManager instance;

        public static ShareManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShareManager();
                }
                return instance;
            }
        }

        public int ShareCount;

        /// <summary>
        /// [times shared today].
        /// </summary>
        public void InitShareInfo(ErlArray data)
        {
            ShareCount = data != null && data.Value.Length > 0 ? StringUtils.Str2Int(data.Value[0].GetValueString()) : 0;
        }
    }
}
