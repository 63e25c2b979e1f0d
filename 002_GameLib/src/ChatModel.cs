using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Chat messages of each channel, the blocked players and recent private chats.
    /// </summary>
    public class ChatModel : ModelBase
    {
        private static ChatModel _instance;
        public static ChatModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ChatModel();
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
