/*
 * Story trigger nodes wrap a StoryNodeConfig, and each constructor turns its Condition strings
 * into typed fields. Callers pass the current screen state to CheckCondition as loosely typed
 * params, and each subclass compares them with the parsed values; the base class never matches.
 * The params are unboxed by exact type, so callers must pass an int and then a string for the main
 * window node, and boxed longs for the chapter, checkpoint and array nodes. Battle nodes accept
 * any params and are matched through CheckChapterAndPoint instead.
 */
namespace GameLib
{
    /// <summary>
    /// 微剧情节点
    /// </summary>
    public class StoryNode
    {
        protected StoryNodeConfig m_StoryNodeConfig;
        public StoryNodeConfig NodeConfig { get { return m_StoryNodeConfig; } }

        public StoryNode(StoryNodeConfig nodeConfig)
        {
            m_StoryNodeConfig = nodeConfig;
        }

        /// <summary>
        /// Returns false for any input, so a plain StoryNode never triggers.
        /// </summary>
        public virtual bool CheckCondition(params object[] _params)
        {
            return false;
        }
    }

    /// <summary>
    /// 主界面节点
    /// </summary>
    public class MainWindowNode : StoryNode
    {
        public int PlayerLv;
        public string BtnName;

        public MainWindowNode(StoryNodeConfig nodeConfig)
            : base(nodeConfig)
        {
            // Condition needs at least two entries: the player level at index 0 and the button
            // name at index 1. Fewer entries throw IndexOutOfRangeException.
            PlayerLv = StringUtils.Str2Int(nodeConfig.Condition[0]);
            BtnName = nodeConfig.Condition[1];
        }

        public override bool CheckCondition(params object[] _params)
        {
            // A boxed long or any other non-int in the first slot throws InvalidCastException. The
            // level must match exactly, and the button name is compared with string equality.
            return (int)_params[0] == PlayerLv && BtnName == (string)_params[1];
        }
    }

    /// <summary>
    /// 章节选择界面节点
    /// </summary>
    public class ChapterWindowNode : StoryNode
    {
        public long ChapterSid;
        public long PointSid;

        public ChapterWindowNode(StoryNodeConfig nodeConfig)
            : base(nodeConfig)
        {
            ChapterSid = StringUtils.Str2Long(nodeConfig.Condition[0]);
            PointSid = StringUtils.Str2Long(nodeConfig.Condition[1]);
        }

        public override bool CheckCondition(params object[] _params)
        {
            // Passing ints such as 3 instead of 3L throws InvalidCastException during unboxing.
            return ChapterSid == (long)_params[0] && PointSid == (long)_params[1];
        }
    }
    /// <summary>
    /// 前线界面节点
    /// </summary>
    public class CheckpointWindowNode : StoryNode
    {
        public long ChapterSid;
        public long PointSid;

        public CheckpointWindowNode(StoryNodeConfig nodeConfig)
            : base(nodeConfig)
        {
            ChapterSid = StringUtils.Str2Long(nodeConfig.Condition[0]);
            PointSid = StringUtils.Str2Long(nodeConfig.Condition[1]);
        }

        public override bool CheckCondition(params object[] _params)
        {
            return ChapterSid == (long)_params[0] && PointSid == (long)_params[1];
        }
    }
    /// <summary>
    /// 布阵界面节点
    /// </summary>
    public class ArrayWindowNode : StoryNode
    {
        public long ChapterSid;
        public long PointSid;

        public ArrayWindowNode(StoryNodeConfig nodeConfig)
            : base(nodeConfig)
        {
            ChapterSid = StringUtils.Str2Long(nodeConfig.Condition[0]);
            PointSid = StringUtils.Str2Long(nodeConfig.Condition[1]);
        }

        public override bool CheckCondition(params object[] _params)
        {
            return ChapterSid == (long)_params[0] && PointSid == (long)_params[1];
        }
    }
    /// <summary>
    /// 战斗节点
    /// </summary>
    public class FightingNode : StoryNode
    {
        public long ChapterSid;
        public long PointSid;

        public FightingNode(StoryNodeConfig nodeConfig)
            : base(nodeConfig)
        {
            // In battle conditions the chapter is at index 1 and the point is at index 2. Index 0
            // is not read here, so Condition needs three entries.
            ChapterSid = StringUtils.Str2Long(nodeConfig.Condition[1]);
            PointSid = StringUtils.Str2Long(nodeConfig.Condition[2]);
        }

        public override bool CheckCondition(params object[] _params)
        {
            return true;
        }

        /// <summary>
        /// Both ids must match: ChapterSid 2 with PointSid 5 matches only (2, 5).
        /// </summary>
        public bool CheckChapterAndPoint(long chapterSid, long point)
        {
            return ChapterSid == chapterSid && PointSid == point;
        }
    }
}
