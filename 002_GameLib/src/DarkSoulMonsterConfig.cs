/*
 * Config row for a monster's kill rewards, extra reward, duration and reward pool.
 */
using HonorCore.Config;
namespace GameLib
{
    public class DarkSoulMonsterConfig:Config
    {
        public readonly long[][] KillAwardSid;
        public readonly long ExtralAwardSid;
        public readonly int DuringTime;
        public readonly long[] AwardPool;
    }
}
