namespace GameLib
{
    /// <summary>
    /// Sound ids (AudioConfig rows) that the client names; GameAudioManager.PlayAudioByID plays
    /// them. 113 is the common button click.
    /// </summary>
    public enum AudioId
    {
        UIClick = 113,          //通用按钮
        PutOnEquip = 10045,     //穿装备
        TakeOffEquip = 10046,   //卸装备
    }
}
