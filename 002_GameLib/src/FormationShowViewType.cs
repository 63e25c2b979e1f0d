namespace GameLib
{
    /// <summary>
    /// How FormationWindow is opened: passed as its first argument.
    /// </summary>
    public enum FormationShowViewType
    {
        FormationView,          //编队
        SelectFormationWindow,  //出征选择队伍
        ViewBeginWar,           //开战前查看
    }
}
