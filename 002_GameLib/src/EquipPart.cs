namespace GameLib
{
    /// <summary>
    /// Equipment slot, as EquipConfig.equipPart numbers it: a hero has four slots, 1 to jiao.
    /// </summary>
    public enum EquipPart
    {
        None = 0,
        weapon = 1,     //武器
        shoe = 3,       //鞋
        jiao = 4,       //最后一个部位
    }
}
