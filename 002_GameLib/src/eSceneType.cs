/*
 * Scene kinds with NONE at -1, so BattleReport is 0 and end is 3.
 */
using UnityEngine;
using BattleSystem;

namespace GameLib
{
    public enum eSceneType
    {
        NONE = -1,
        BattleReport,
        PVE,
        Sociaty,

        end,
    }
}
