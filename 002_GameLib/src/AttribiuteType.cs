namespace GameLib
{
    /// <summary>
    /// Which list a dragon attribute belongs to.
    /// </summary>
    public enum AttribiuteType
    {
        BattleAttribute,    //战斗属性
        GlobalAttribute,    //全局属性
        SelfAttribute,      //自身属性
    }
}
