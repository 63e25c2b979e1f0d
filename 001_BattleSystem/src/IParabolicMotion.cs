namespace BattleSystem
{
    /// <summary>
    /// 抛物线运动: what a view needs to draw a flight as an arc.
    /// </summary>
    public interface IParabolicMotion
    {
        /// <summary>
        /// Flown part of the way, 0 at the start and 1 at the end.
        /// </summary>
        double Progress { get; }

        bool ParabolicEnable { get; set; }

        /// <summary>
        /// 出手角度, in degrees.
        /// </summary>
        double Angle { get; set; }

        /// <summary>
        /// 总距离
        /// </summary>
        double Distance { get; }
    }
}
