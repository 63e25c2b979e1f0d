using HonorCore;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 关卡配置信息
    /// </summary>
    public class LevelConfig : Config
    {
        /// <summary>
        /// 上一关卡唯一ID，无上一关卡为-1
        /// </summary>
        public readonly long lastId;
        /// <summary>
        /// 下一关卡唯一ID，无下一关卡为-1
        /// </summary>
        public readonly long nextId;
        /// <summary>
        /// 章节Id
        /// </summary>
        public readonly long chapterId;
        /// <summary>
        /// 章节索引（0 - ？）
        /// </summary>
        public readonly long chapterIndex;
        /// <summary>
        /// 名称
        /// </summary>
        [LangAsset]
        public readonly string name;
        /// <summary>
        /// 图标
        /// </summary>
        public readonly string icon;
        /// <summary>
        /// 关卡描述
        /// </summary>
        [LangAsset]
        public readonly string desc;
        /// <summary>
        /// 掉落描述
        /// </summary>
        [LangAsset]
        public readonly string dropName;
        /// <summary>
        /// 怪物等级
        /// </summary>
        public readonly int monsterLv;
        /// <summary>
        /// 关卡类型
        /// </summary>
        public readonly eSceneType type;
        /// <summary>
        /// 开启等级
        /// </summary>
        public readonly int openLevel;
        /// <summary>
        /// 战斗顺序序号
        /// </summary>
        public readonly int order;
        /// <summary>
        /// 世界地图章节节点
        /// </summary>
        public readonly float positionX;
        /// <summary>
        /// Paired with positionX as the chapter node on the world map.
        /// </summary>
        public readonly float positionY;
        /// <summary>
        /// 不同类型关卡ic参数写在此字段内
        /// '云车布防': 
        ///  战斗时出现的云车数量
        ///  云车的士兵数量
        ///  士兵属性倍数
        /// </summary>
        public readonly string cType;
        /// <summary>
        /// 关卡背景图路径
        /// </summary>
        public readonly string modelResBg;
        /// <summary>
        /// 建筑模型路径
        /// </summary>
        public readonly string modelRes;
        /// <summary>
        /// 推荐战力
        /// </summary>
        public readonly string recommondFighting;
        /// <summary>
        /// 关卡音乐
        /// </summary>
        public readonly string music;
        /// <summary>
        /// 每日挑战时间
        /// </summary>
        public readonly float time;
        /// <summary>
        /// 最大星级
        /// </summary>
        public readonly int maxStar;
        /// <summary>
        /// Daily challenge count and reset count limits.
        /// </summary>
        public readonly int maxTimes;
        public readonly int maxResetTimes;
        /// <summary>
        /// Cost array, plus the pve cost and strength used for this stage.
        /// </summary>
        public readonly int[] cost;
        public readonly int costPve;
        public readonly int strength;
        /// <summary>
        /// Helper sids and star conditions as strings, and the award sid given on completion.
        /// </summary>
        public readonly string[] helperSids;
        public readonly string[] starCondition; 
        public readonly long AwardSid;

        /// <summary>
        /// 怪物武将列表
        /// </summary>
        public readonly string[] showEnemys; 

        /// <summary>
        /// Boss ID
        /// </summary>
        public readonly string showBoss;

        /// <summary>
        /// 天空盒
        /// </summary>
        public readonly string showSkyBox;
    }
}
