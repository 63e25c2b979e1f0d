namespace GameLib
{
    /// <summary>
    /// What the formation select list shows: heroes, or the team's dragon.
    /// </summary>
    public enum FormationSelectType
    {
        Hero,
        Dragon,
    }
}
