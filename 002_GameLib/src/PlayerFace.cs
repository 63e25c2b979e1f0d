/*
 * Player face states numbered 1 to 4; the default value 0 matches no member.
 */
namespace GameLib
{
    public enum playerFace
    {
        Normal = 1,
        shangxin = 2,
        gaoxin = 3,
        lu = 4,
    }
}
