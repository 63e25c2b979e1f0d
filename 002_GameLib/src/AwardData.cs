namespace GameLib
{
    /// <summary>
    /// One reward or cost entry: an item or resource sid with its count, and the uid of a single
    /// piece (equipment, hero) when the entry is one.
    /// </summary>
    public class AwardData
    {
        /// <summary>
        /// The server's award type name ("goods", "money", ...), see Def.AwardType_*.
        /// </summary>
        public string type;
        public long sid;
        public int num;
        public string uid;
        /// <summary>
        /// True for a first-clear award (AwardConfig.FirstAwards).
        /// </summary>
        public bool isFirst;
        /// <summary>
        /// True when the award went to the mail box instead of the bag; such entries add no item.
        /// </summary>
        public bool IsMailGet;

        /// <summary>
        /// A new item data for the entry, or null when no item, hero or equipment config has the sid.
        /// </summary>
        public ItemData GetItemData
        {
            get { return ItemData.GetNewItemData(sid, uid, num); }
        }

        /// <summary>
        /// True when the entry is a hero turned into pieces because the hero was owned already.
        /// </summary>
        public bool IsChangePart()
        {
            return type == Def.AwardType_ChangePart;
        }
    }
}
