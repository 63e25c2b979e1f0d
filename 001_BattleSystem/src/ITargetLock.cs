namespace BattleSystem
{
    /// <summary>
    /// An object (such as a bullet) that is aimed at one role chosen by the skill that makes it.
    /// </summary>
    public interface ITargetLock
    {
        BattleRole LockedTarget { get; set; }
    }
}
