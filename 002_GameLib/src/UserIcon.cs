namespace GameLib
{
    /// <summary>
    /// One portrait the player can choose: its UserIconConfig id and whether it is unlocked.
    /// </summary>
    public class UserIcon
    {
        public long id;
        public bool isUnLock;

        public UserIcon(long id, bool isUnLock)
        {
            this.id = id;
            this.isUnLock = isUnLock;
        }
    }
}
