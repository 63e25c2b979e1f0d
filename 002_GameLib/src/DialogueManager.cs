namespace GameLib
{
    /// <summary>
    /// Holds the state of the story dialogues of a session; released at logout.
    /// </summary>
    public class DialogueManager
    {
        private static DialogueManager _instance;
        public static DialogueManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DialogueManager();
                }
                return _instance;
            }
        }

        public void Dispose()
        {
            _instance = null;
        }
    }
}
