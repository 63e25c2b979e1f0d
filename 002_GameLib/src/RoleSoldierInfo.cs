namespace GameLib
{
    /// <summary>
    /// A hero's soldiers in a formation: the count now and the most it can lead.
    /// </summary>
    public class RoleSoldierInfo
    {
        public long sid;
        public int count;
        public int maxCount;

        public RoleSoldierInfo(long sid, int count, int maxCount)
        {
            this.sid = sid;
            this.count = count;
            this.maxCount = maxCount;
        }
    }
}
