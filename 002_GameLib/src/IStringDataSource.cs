namespace GameLib
{
    /// <summary>
    /// A level config that gives its values by name (e.g. "Exp", the exp the level needs).
    /// </summary>
    public interface IStringDataSource
    {
        string GetUpgradeExp(string str);
    }
}
