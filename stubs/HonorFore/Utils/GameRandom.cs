// Stand-in for HonorFore's GameRandom (HonorFore.Utils): a seeded random number source.

namespace HonorFore.Utils
{
    public partial class GameRandom
    {
    }
}
