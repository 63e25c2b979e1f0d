/*
 * Converts a time in seconds into a resource cost by linear interpolation over the points
 * (factorInterval[i], factor[i]). GetN finds the segment, GetA_n gives its slope, and GetCostCount
 * evaluates the line from the segment's left point.
 */
namespace GameLib
{
    /// <summary>
    /// 时间与额外所需资源的转换配置表
    /// </summary>
    public class TimeResChangeConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 资源类型
        /// </summary>
        public readonly int type;

        /// <summary>
        /// 兑换系数
        /// </summary>
        public readonly float[] factor;

        /// <summary>
        /// 兑换区间 单位：秒
        /// </summary>
        public readonly long[] factorInterval;



        /// <summary>
        /// Counts the entries below num, stopping at the first entry at or above it, and caps the
        /// result at the last index. Values past the end therefore reuse the final segment.
        /// </summary>
        private int GetN(long num)
        {
            int n = 0;
            for (int i = 0; i < factorInterval.Length; i++)
            {
                if (num <= factorInterval[i])
                {
                    break;
                }
                n++;
            }
            if (n == factorInterval.Length)
            {
                --n;
            }
            return n;
        }

        private double GetA_n(int n)
        {
            long v = factorInterval[n] - factorInterval[n - 1];
            // A segment of zero width gives slope 0, which avoids dividing by zero.
            if (v == 0)
            {
                return 0;
            }
            return (factor[n] - factor[n - 1]) / v;
        }

        /// <summary>
        /// 区间之差*花费系数=消耗魔晶数
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public double GetCostCount(long num)
        {

            if (num == 0)
            {
                return 0;
            }
            int n = GetN(num);

            // For example, factorInterval [0, 60, 3600], factor [0, 10, 100] and num 1800 give n =
            // 2 and a slope of 90/3540 ≈ 0.0254. The cost is then ≈ 0.0254 × 1740 + 10 ≈ 54.2.
            double cost = GetA_n(n) * (num - factorInterval[n - 1]) + factor[n - 1];

            return cost;
        }
    }
}
