namespace GameLib
{
    /// <summary>
    /// Kind of a marker floating over the detail mini map.
    /// </summary>
    public enum DetailMapFloatType
    {
        Self,               //自己的城
        SociatyPresident,   //军团长
        SociatyNormal,      //军团成员
        ResPointEffect,     //资源点
        FightEffect,        //战斗
    }
}
