namespace GameLib
{
    /// <summary>
    /// Stored as a plain index from 0 to 5, so inserting a member shifts every later value.
    /// </summary>
    public enum ActivityState
    {
        Readying,           //已准备 (0)
        OnGoing,            //进行中 (1)
        Ended,              //已结束 (2)
        AttackingBoss,      //公战打BOSS中 (3)
        BossDead,           //BOSS死了 (4)
        BossRunAway,        //BOSS跑了 (5)
    }
}
