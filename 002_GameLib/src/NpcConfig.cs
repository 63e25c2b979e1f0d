using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Path, spawn and action data for a wandering map NPC.
    /// </summary>
    public class NpcConfig : Config
    {
        //模型路径
        public readonly string models;
        //出生地/ 消失地
        public readonly int[] position;
        //npc tags
        public readonly string[] tags;
        //移动速度
        public readonly int speed;
        //缩放
        public readonly int scale;
        //npc状态列表   状态行为  概率  停留时间  状态
        public readonly int[][] actions;
    }
}
