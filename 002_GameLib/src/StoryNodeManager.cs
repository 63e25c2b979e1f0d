/*
 * Decides which story to play at points in the game, such as windows, chapters and battles, and
 * records how far the player has got. Nodes are built lazily from StoryNodeConfig and grouped by
 * plot type. SetProgress loads the server's per-type last finished node id. CheckAndExecute plays
 * the first node that is neither finished nor blocked by its condition, moves the progress forward
 * and reports it to the server. ExecuteFightStory and PrepareStory play a node by id, with no
 * progress check and no recording. The actual playback is done by StoryPlayManager.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// 微剧情节点: the story nodes (StoryNodeConfig) of each plot type, the server's progress
    /// through them (the last node finished of each type), and playing a node's story when its
    /// condition is met.
    /// </summary>
    public class StoryNodeManager
    {
        private static StoryNodeManager instance;

        public static StoryNodeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StoryNodeManager();
                }
                return instance;
            }
        }

        private Dictionary<PlotType, List<StoryNode>> mNodes;
        private Dictionary<PlotType, long> mProgress = new Dictionary<PlotType, long>();

        /// <summary>
        /// The table is built on first access, after the configs are loaded. Within a type, nodes
        /// keep the order in which GetConfigSidDic returns the sids, and CheckAndExecute tries them
        /// in that order.
        /// </summary>
        private Dictionary<PlotType, List<StoryNode>> Nodes
        {
            get
            {
                if (mNodes == null)
                {
                    mNodes = new Dictionary<PlotType, List<StoryNode>>();
                    long[] sids = ConfigManager.Instance.GetConfigSidDic<StoryNodeConfig>();
                    for (int i = 0; i < sids.Length; i++)
                    {
                        StoryNodeConfig config = ConfigManager.Instance.GetConfigFromDic<StoryNodeConfig>(sids[i]);
                        StoryNode node = CreateNode(config);
                        List<StoryNode> list;
                        if (!mNodes.TryGetValue((PlotType)config.StoryType, out list))
                        {
                            list = new List<StoryNode>();
                            mNodes.Add((PlotType)config.StoryType, list);
                        }
                        list.Add(node);
                    }
                }
                return mNodes;
            }
        }

        private static StoryNode CreateNode(StoryNodeConfig config)
        {
            // Known types get their own node class, which supplies the condition check; any other
            // type gets a plain StoryNode.
            switch ((PlotType)config.StoryType)
            {
                case PlotType.MainType: return new MainWindowNode(config);
                case PlotType.ChapterType: return new ChapterWindowNode(config);
                case PlotType.CheckPointType: return new CheckpointWindowNode(config);
                case PlotType.FormationType: return new ArrayWindowNode(config);
                case PlotType.BattleType: return new FightingNode(config);
            }
            return new StoryNode(config);
        }

        /// <summary>
        /// The server's progress: [plot type, last node finished] pairs.
        /// </summary>
        public void SetProgress(ErlArray data)
        {
            // Old progress is always dropped, so null data leaves every type counted as not
            // started.
            mProgress.Clear();
            if (data == null)
            {
                return;
            }
            for (int i = 0; i < data.Value.Length; i++)
            {
                ErlArray pair = data.Value[i] as ErlArray;
                // Entries that are not arrays, or that have fewer than two values, are skipped.
                // Both values arrive as strings and are parsed; for example, [3,1005] stores 1005
                // for plot type 3.
                if (pair != null && pair.Value.Length > 1)
                {
                    mProgress[(PlotType)StringUtils.Str2Int(pair.Value[0].GetValueString())] = StringUtils.Str2Long(pair.Value[1].GetValueString());
                }
            }
        }

        public bool StoryIsCompelete(PlotType type, long nodeId)
        {
            long last;
            // Progress is a single high mark per type. With last = 1005, node 1003 counts as
            // finished and node 1006 does not. A type with no entry has nothing finished.
            return mProgress.TryGetValue(type, out last) && nodeId <= last;
        }

        /// <summary>
        /// Plays the first unfinished node of the type whose condition the args meet, and records
        /// it as finished. Returns false, calling nothing, when no node plays.
        /// </summary>
        public bool CheckAndExecute(PlotType type, CallBack startCall, CallBack endCall, params object[] args)
        {
            List<StoryNode> list;
            if (!Nodes.TryGetValue(type, out list))
            {
                return false;
            }
            for (int i = 0; i < list.Count; i++)
            {
                StoryNode node = list[i];
                if (StoryIsCompelete(type, node.NodeConfig.id) || !node.CheckCondition(args))
                {
                    continue;
                }
                // Progress is recorded locally before the server is told, so a second check cannot
                // replay this node. Because progress is a high mark, any earlier node of this type
                // whose condition was unmet also counts as finished from now on.
                mProgress[type] = node.NodeConfig.id;
                // The call passes no callback, so playback does not wait for the server.
                GameNetBase.getNet<GameStoryNet>().SetProgress(node.NodeConfig.id, (int)type, null);
                StoryPlayManager.Instance.Play(node.NodeConfig.StoryStepSid, startCall, endCall);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plays the story of a battle node.
        /// </summary>
        public void ExecuteFightStory(string nodeId, CallBack startCall, CallBack endCall)
        {
            PlayNode(nodeId, startCall, endCall);
        }

        /// <summary>
        /// Plays the story of a node that needs no condition (the opening story), then endCall.
        /// </summary>
        public void PrepareStory(string nodeId, CallBack endCall)
        {
            PlayNode(nodeId, null, endCall);
        }

        /// <summary>
        /// The battle nodes of a level, each [node id, trigger type, chapter, level, threshold].
        /// </summary>
        public string[][] GetBatlleStoryByChapter(long chapterSid, long pointSid)
        {
            List<string[]> rows = new List<string[]>();
            List<StoryNode> list;
            if (Nodes.TryGetValue(PlotType.BattleType, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    FightingNode node = list[i] as FightingNode;
                    if (node != null && node.CheckChapterAndPoint(chapterSid, pointSid))
                    {
                        List<string> row = new List<string>();
                        row.Add(node.NodeConfig.id.ToString());
                        // The row starts with the node id, followed by the config's Condition
                        // strings.
                        row.AddRange(node.NodeConfig.Condition);
                        rows.Add(row.ToArray());
                    }
                }
            }
            return rows.ToArray();
        }

        private void PlayNode(string nodeId, CallBack startCall, CallBack endCall)
        {
            StoryNodeConfig config = ConfigManager.Instance.GetConfigFromDic<StoryNodeConfig>(StringUtils.Str2Long(nodeId));
            // An unknown id still calls startCall and then endCall, so the caller's flow continues
            // as if an empty story had played.
            if (config == null)
            {
                if (startCall != null)
                {
                    startCall();
                }
                if (endCall != null)
                {
                    endCall();
                }
                return;
            }
            StoryPlayManager.Instance.Play(config.StoryStepSid, startCall, endCall);
        }

        public void Dispose()
        {
            mProgress.Clear();
            // Clearing instance makes the next Instance access build a fresh manager, whose node
            // table is rebuilt from the configs.
            mNodes = null;
            instance = null;
        }
    }
}
