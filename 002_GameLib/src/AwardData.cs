namespace GameLib
{
    /// <summary>
    /// One reward or cost entry: an item or resource sid with its count.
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
        public bool isFirst;
    }
}
