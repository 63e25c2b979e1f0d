/*
 * Holds the values for one awaken level read from config; Awaken starts at 1 unless the loaded
 * data sets it.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
    /// <summary>
    /// 部队品级配置
    /// </summary>
    [Serializable]
    public class TroopAwakeConfig : Config
    {

        public readonly int Awaken = 1;

        public readonly double Value0;

        public readonly double Value1;

        public readonly double Value2;
    }
}
