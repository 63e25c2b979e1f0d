namespace BattleSystem
{
    /// <summary>
    /// 阵营: the values of a role's Camp.
    /// </summary>
    public static class BattleCamps
    {
        public const int Attacker = 0;
        public const int Deffener = 1;
    }
}
