/*
 * Names the points on a battle unit's model where an effect can be attached.
 */
namespace BattleSystem
{
    /// <summary>
    /// 特效挂点
    /// </summary>
    public enum EffectPosType
    {
        Body,
        Head,
        HandLeft,
        HandRight,
    }
}
