namespace GameLib
{
    /// <summary>
    /// An award entry shown as an item: the item data of its sid with the award's count.
    /// </summary>
    public class AwardGroup
    {
        public readonly AwardData Award;

        public AwardGroup(AwardData award)
        {
            Award = award;
        }

        public ItemData ThisItemData
        {
            get { return Award.GetItemData; }
        }
    }
}
