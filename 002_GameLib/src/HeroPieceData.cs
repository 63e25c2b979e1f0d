namespace GameLib
{
    /// <summary>
    /// Pieces of a hero in the bag (or the pieces a hero not owned yet needs), listed beside the
    /// heroes.
    /// </summary>
    public class HeroPieceData : ItemData
    {
        public HeroPieceData(long sid, string uid, int count) : base(sid, uid, count)
        {
        }
    }
}
