/*
 * Serializable battle settings: points config, a siege effect id and scene types.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable]
    public class BattleConfig : Config
    {
        public readonly BattlePointsConfig BattlePoints;
        public readonly long BattleTheSiegeEffect;
        public readonly ESecenType[] sceneTypes;
    }
}
