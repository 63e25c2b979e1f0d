/*
 * Describes one task row: its type, tab, reward and condition arrays, localized name and
 * description, and timing values. TaskDescription turns the localized template into display text.
 * It reads the first TaskCondition element as a TaskSubType and inserts selected later elements as
 * format arguments. The text is recomputed on each read and nothing is cached.
 */
namespace GameLib
{
    /// <summary>
    /// 任务系统
    /// <para>taskType 任务类型：1 成就， 2 每日， 3 限时， 4 随机 ,     5玩法入口</para>
    /// <para></para>
    /// </summary>
    public class TaskSystemConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 任务类型：1 成就， 2 每日， 3 限时， 4 随机活动 , 5玩法入口
        /// </summary>
        public readonly int TaskType;
        /// <summary>
        /// 任务分类标签页, 软引导会根据该值找到相应的列表
        /// </summary>
        public readonly int TaskSortID;

        /// <summary>
        /// 是否为随机任务
        /// </summary>
        public readonly bool IsRandomTask;

        /// <summary>
        /// 任务名称
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string TaskName;

        /// <summary>
        /// 奖励物品
        /// </summary>
        public readonly long[][] rewardArr;

        /// <summary>
        /// 玩家等级
        /// </summary>
        public readonly int Level;

        /// <summary>
        /// 目标值
        /// </summary>
        public readonly int[] TaskCondition;

        /// <summary>
        /// 任务描述
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string taskDescription;

        /// <summary>
        /// 图标
        /// </summary>
        public readonly string TaskIcon;

        /// <summary>
        /// 任务跳转模块表
        /// </summary>
        public readonly int[] TaskGoTo;

        /// <summary>
        /// 奖励积分
        /// </summary>
        public readonly int taskIntegral;

        public readonly int[] stepTaskArr;

        /// <summary>
        /// 玩家不在线的时候，对应的任务会每被隔colebTIme时间被完成一次
        /// 单位：s
        /// ID可能任务有以下：
        /// 20157、20158、20159、20160、20161、20162、20163、20164、20165、.20184、20185、20186、20187、20188、20189
        /// </summary>
        public readonly int OfflineCostTime;

        public readonly int TaskChildType;

        public readonly int TaskStartTime;

        public readonly int TaskEndTime;

        /// <summary>
        /// TaskCondition needs at least one element, plus enough further elements for the chosen
        /// branch. The template must not use more placeholders than the arguments passed, or
        /// string.Format throws FormatException. For example, "Reach level {0}" with TaskCondition
        /// [AchieveLordLV, 15] gives "Reach level 15".
        /// </summary>
        public string TaskDescription
        {
            get
            {
                string description = taskDescription;
                int[] taskCondition = TaskCondition;
                // The first element selects the subtype. A value that matches no case falls
                // through like the no-argument group and returns the template unchanged.
                TaskSubType taskSubType = (TaskSubType)taskCondition[0];
                switch (taskSubType)
                {
                    case TaskSubType.AchieveLordLV:
                    case TaskSubType.AchieveVIPLV:
                    case TaskSubType.PassDuplicate:
                    case TaskSubType.PassTypeDuplicate:
                    case TaskSubType.TakeCardAchieveNum:
                    case TaskSubType.FeteAchieveNum:
                    case TaskSubType.BarrackEmployNum:
                    case TaskSubType.InvalidsTreatNum:
                    case TaskSubType.SociatyDonateTime:
                    case TaskSubType.BarrackEmployTotalNum:
                    case TaskSubType.BarrackEmployOnceNum:
                    case TaskSubType.InvalidsTreatTotalNum:
                    case TaskSubType.InvalidsTreatOnceNum:
                    case TaskSubType.AttackMonsterSuccessCount:
                    case TaskSubType.CaptureResPointCount:
                    case TaskSubType.GrabOtherPlayerCount:
                    case TaskSubType.SociatyShopButCount:
                    case TaskSubType.SociatyDuplicateCount:
                    case TaskSubType.AllCountTask:
                    case TaskSubType.AttackMagicDragonHole:
                    case TaskSubType.MagicDragonNum:
                    case TaskSubType.SoliderAwakeNum:
                        // These subtypes use only element 1 as {0}, and any elements after it are
                        // ignored.
                        description = string.Format(description, taskCondition[1]);
                        break;

                    case TaskSubType.AchieveBuildingLV:
                        // Building level uses element 2 and skips element 1, so the condition
                        // needs at least three elements.
                        description = string.Format(description, taskCondition[2]);
                        break;

                    case TaskSubType.BindingAccount:
                    case TaskSubType.SociatyCreatOrJoin:
                    case TaskSubType.AchieveBuildingFunctionLV:
                    case TaskSubType.InformationHeroWearNeedQualityEquipReachCount:
                    case TaskSubType.InformationHeroWearNeedLVEquipReachCount:
                    case TaskSubType.FormationFightCapacityReachCount:
                    case TaskSubType.PassChapter:
                    case TaskSubType.TechnologyReachLVCount:
                    case TaskSubType.OfficialAchieveLevel:
                    case TaskSubType.DefenceReachLVCount:
                    case TaskSubType.EquipStageNum:
                    case TaskSubType.FormationSoldierCapacityReachCount:
                    case TaskSubType.ActiveTask:
                    case TaskSubType.OfflineTask:
                        // These subtypes fill in nothing and string.Format is not called, so any
                        // braces in their template appear literally.
                        break;
                    case TaskSubType.HeroStageAchieveNum:
                    case TaskSubType.HeroLVAchieveNum:
                    case TaskSubType.EquipStrenthAchieveNum:
                        // Elements 1 and 2 fill {0} and {1} in that order, so [HeroLVAchieveNum,
                        // 3, 40] inserts 3 and then 40.
                        int a = taskCondition[1];
                        int b = taskCondition[2];
                        description = string.Format(description, a, b);
                        break;

                    case TaskSubType.ResBuildingReachLVCount:
                        // Uses elements 2 and 3 and skips element 1, so four elements are
                        // required.
                        description = string.Format(description, taskCondition[2], taskCondition[3]);
                        break;

                    case TaskSubType.MagicDragonNumWithStar:
                        // This subtype and the next three use elements 1 and 2 in the same way as
                        // the hero group above, but each keeps its own case.
                        description = string.Format(description, taskCondition[1], taskCondition[2]);
                        break;

                    case TaskSubType.OffcialResNumWithLv:
                        description = string.Format(description, taskCondition[1], taskCondition[2]);
                        break;

                    case TaskSubType.HeroStarNum:
                        description = string.Format(description, taskCondition[1], taskCondition[2]);
                        break;

                    case TaskSubType.SoliderNumWithLv:
                        description = string.Format(description, taskCondition[1], taskCondition[2]);
                        break;
                }
                // Returns the formatted text, or the raw template when no branch formatted it.
                return description;
            }
        }
    }
}
