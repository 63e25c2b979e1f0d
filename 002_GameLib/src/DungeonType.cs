namespace GameLib
{
    /// <summary>
    /// Kind of a map dungeon, as the map config numbers it.
    /// </summary>
    public enum DungeonType
    {
        MagicDragonHole = 1,    //魔龙巢穴
    }
}
