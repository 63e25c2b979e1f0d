/*
 * Config row for an explore event: an integer type, also read as ExploreEventType, plus LangAsset
 * texts for winning and losing.
 */
using HonorCore.Config;
namespace GameLib
{
    //探索事件
    public class ExploreEventConfig : Config
    {
        public ExploreEventType EventType { get { return (ExploreEventType)type; } }
        public readonly int type;
        [LangAsset]
        public readonly string descWin;
        [LangAsset]
        public readonly string descLose;
    }
}
