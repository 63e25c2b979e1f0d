/*
 * Gathers battle-wide constants, two global flags and a helper that runs an action only when the
 * web flag is off.
 */
using System;

namespace BattleSystem
{
    public static class BattleDefine
    {

        public const double lineOffset = 7;

        public const int JiXie = 100;

        public const int LoongSkillMain = 500;

        public const float losePer = 0.3f;

        public const string VERSION = "1.1";


        /// <summary>
        /// Equals 1 / Frame, that is 1 / 30, the length of one frame step.
        /// </summary>
        public const double FRAME_DELTA = 0.03333333333333333;

        public const double Frame = 30;

        public const double BATTLEALLFRAME = 5490;

        public const int LOONGCDAWAIT = 90;
        public const double THIRTY_SIX_CAST_INTERVAL = 8;

        public const int ROLE_ALERT_RANGE = 36;

        public const int NUMBER_OF_ROWS = 4;
        public const int NUMBER_OF_ALL_BATTLEROLE = 16;

        //防止浮点数精度不足引起的bug
        public const double ERROEDOUBLE = 0.01;

        public static readonly int JuMaSid = 90000;

        public static readonly int WallSid = 90001;

        /// <summary>
        /// These are mutable static switches, so every battle in the process sees the same values.
        /// </summary>
        public static bool BATTLE_LOG_DEBUG;

        public static bool BATTLE_WEB_FLAG;

        public const int MY_CAMP = 0;

        public const int ENEMY_CAMP = 1;


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DoActionWithoutWebFlag(Action action)
        {
            // Nothing runs when BATTLE_WEB_FLAG is set or the action is null. Otherwise the action
            // runs at once, on the caller's thread.
            if (!BATTLE_WEB_FLAG && action != null)
            {
                action.Invoke();
            }
        }
    }
}
