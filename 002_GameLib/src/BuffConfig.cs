/*
 * Config row describing a buff: name, description, linked attribute id, icon, quality, duration in
 * hours, whether it changes fight value, and a type code.
 */
using HonorCore.Config;

namespace GameLib
{
    public class BuffConfig:Config
    {
        public readonly string name;
        public readonly string desc;
        public readonly long attr;
        public readonly string icon;
        public readonly int quality;
        /// <summary>
        /// 小时
        /// </summary>
        public readonly int time;

        /// <summary>
        /// 是否会改变战力
        /// </summary>
        public readonly bool ifChangeFightValue;
        public readonly int buffType;
    }
}
