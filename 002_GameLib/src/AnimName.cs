/*
 * Names of the animation clips shared by the views, such as STAND, which ModelChiefView plays on
 * parade. The first nine are compile-time constants, while DEAD, ESCAPE and ATTACK are static
 * fields read at run time.
 */
using HonorFore.App;

namespace GameLib
{
    public static class AnimName
    {
        public const string IDLE = "idle";
        public const string RUN = "run";
        public const string WALK = "walk";
        public const string FIRE = "fire";
        public const string STAND = "stand";
        public const string SKILL = "skill";
        public const string LOONGBACK = "attack_back";
        public const string OPENING = "opening";
        public const string SHOW = "show";
    
        public static string DEAD = "dead";
        public static string ESCAPE = "escape";
        public static string ATTACK = "attack";
    }
}
