
/*
 * Read-only sign-in config row with item ids, counts, VIP level and times.
 */
namespace GameLib
{
    public class SignInConfig : HonorCore.Config.Config
    {
        public readonly long[] propId;
        public readonly int[] Count;
        public readonly int VipLevel;
        public readonly int Times;
    }
}
