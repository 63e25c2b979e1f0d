namespace GameLib
{
    /// <summary>
    /// How PlayerModel.ParseAward reads a reward list: 1 is a preview that changes nothing,
    /// NormalType is rewards gained, added to the player and the bags.
    /// </summary>
    public enum AwardViewType
    {
        NormalType = 2,
    }
}
