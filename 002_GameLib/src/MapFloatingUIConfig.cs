/*
 * Config row for a floating map label: each int array holds the values for one part of it, such as
 * tag, flag, name, owner, mark, health bar, state and level; the code only stores them.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapFloatingUIConfig : Config
    {
        //UI描述
        public readonly string desc;
        // 顶部基础标签
        public readonly int[] tag;
        // 大旗 ==旗帜
        public readonly int[] flag;
        // 标签名称
        public readonly int[] name;
        // 军团标签
        public readonly int[] armyGroup;
        // 领主标签
        public readonly int[] cityOwnerName;
        // 所属标识
        public readonly int[] mark;
        // 血条标签
        public readonly int[] silder;
        // 状态皮肤
        public readonly int[] state;
        // 采集or充能
        public readonly int[] cubes;
        //等级标签
        public readonly int[] lv;
    }
}
