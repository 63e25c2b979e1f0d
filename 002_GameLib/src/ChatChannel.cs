namespace GameLib
{
    /// <summary>
    /// Chat channel; the number is the "channel" value sent to /game/chat.
    /// </summary>
    public enum ChatChannel
    {
        World = 1,      //世界
        Union = 2,      //联盟
        Legion = 3,     //军团
        Private = 4,    //私聊
    }
}
