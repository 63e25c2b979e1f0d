/*
 * Holds one attribute bonus: its source, flat amount and percentage.
 */
namespace GameLib
{
    public class MileTileAttr
    {
        public AddAttrSource source;
        public double AddConstant;
        public double AddPercent;
    }
}
