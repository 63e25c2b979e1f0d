namespace GameLib
{
    /// <summary>
    /// Kind of a chat message.
    /// </summary>
    public enum ChatMsgType
    {
        Text,       //文字
        Audio,      //语音
    }
}
