/*
 * Holds club level state built from a server ErlArray that carries, in order, a chapter id, a list
 * of level id and progress pairs, and a fight count. ParseData rebuilds LevelList so that it
 * covers every level of every configured chapter, in config order, using the server's entries
 * where they exist. OnIsOpen, OnHasPassed and OnGetLevelesByChapter all search that list, so they
 * depend on ParseData having run first. The single static Instance is shared, and
 * SociatyLevelData.State reads from it.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class SociatyLevelModel : ModelBase
    {
        public static readonly SociatyLevelModel Instance = new SociatyLevelModel();
        public SociatyChapterConfig CurrentSociatyChapterConfig;
        public List<SociatyLevelData> LevelList = new List<SociatyLevelData>();
        public int ChapterIndex = 1;
        public SociatyLevelData CurrentSociatyLevelData;
        public int FightCount;
        public long ResetTime
        {
            get
            {
                return 86400L;
            }
        }
        public int RemainFightCount
        {
            get
            {
                // This can go negative, for example to -1 if the server reports 3 fights against
                // the maximum of 2.
                return this.MaxFightCount - this.FightCount;
            }
        }
        public int MaxFightCount
        {
            get
            {
                return 2;
            }
        }
        public SociatyLevelModel()
        {
        }
        public void ParseData(ErlArray erlArray)
        {
            // The list is cleared first so that a repeated parse replaces the previous contents
            // instead of appending to them.
            this.LevelList.Clear();
            int index = 0;
            long chapterId = StringUtils.Str2Long(erlArray.Value[index++].GetValueString());
            this.CurrentSociatyChapterConfig = ConfigManager.Instance.GetConfigFromDic<SociatyChapterConfig>(chapterId, null);
            ErlArray levelArray = erlArray.Value[index++] as ErlArray;
            List<SociatyLevelData> recordedLevels = new List<SociatyLevelData>();
            for (int i = 0; i < levelArray.Value.Length; i++)
            {
                SociatyLevelData item = new SociatyLevelData();
                ErlArray levelPair = levelArray.Value[i] as ErlArray;
                item.config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(StringUtils.Str2Long(levelPair.Value[0].GetValueString()), null);
                int progress = StringUtils.Str2Int(levelPair.Value[1].GetValueString());
                // A progress of -1 from the server counts as complete: it becomes the level's full
                // AllProgress, so OnHasPassed reports true for that level.
                if (progress.Equals(-1))
                {
                    item.CurrentProgress = item.AllProgress;
                }
                else
                {
                    item.CurrentProgress = progress;
                }
                recordedLevels.Add(item);
            }
            this.FightCount = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            // The first server pair acts as the boundary for the fill-in rule further down.
            SociatyLevelData firstRecordedLevel = null;
            if (recordedLevels.Count > 0)
            {
                firstRecordedLevel = recordedLevels[0];
            }
            long[] chapterIds = ConfigManager.Instance.GetConfigSidDic<SociatyChapterConfig>();
            for (int j = 0; j < chapterIds.Length; j++)
            {
                SociatyChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<SociatyChapterConfig>(chapterIds[j], null);
                for (int k = 0; k < chapterConfig.levels.Length; k++)
                {
                    long levelId = chapterConfig.levels[k];
                    LevelConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(levelId, null);
                    SociatyLevelData levelData = new SociatyLevelData();
                    levelData.config = levelConfig;
                    for (int l = 0; l < recordedLevels.Count; l++)
                    {
                        // A level from the record replaces the fresh entry, keeping the server's
                        // progress.
                        if (levelId.Equals(recordedLevels[l].config.id))
                        {
                            levelData = null;
                            levelData = recordedLevels[l];
                            break;
                        }
                    }
                    // Levels in chapters before the current one whose id is below the first
                    // recorded level are forced to full progress. For example, with current
                    // chapter 3 and a first record of 305, level 201 in chapter 2 is marked
                    // complete. Unrecorded levels in the current or later chapters keep the
                    // default progress of 0. This step needs CurrentSociatyChapterConfig to be
                    // set.
                    if (firstRecordedLevel != null && levelId < firstRecordedLevel.config.id && chapterConfig.id < this.CurrentSociatyChapterConfig.id)
                    {
                        levelData.CurrentProgress = levelData.AllProgress;
                    }
                    this.LevelList.Add(levelData);
                }
            }
        }
        /// <summary>
        /// Returns true only for a level in the current chapter that is not yet complete. The
        /// matching entry must exist in LevelList, because the result of Find is used without a
        /// null check.
        /// </summary>
        public bool OnIsOpen(long id)
        {
            for (int i = 0; i < this.CurrentSociatyChapterConfig.levels.Length; i++)
            {
                if (id.Equals(this.CurrentSociatyChapterConfig.levels[i]))
                {
                    SociatyLevelData sociatyLevelData = this.LevelList.Find((SociatyLevelData v) => v.config.id.Equals(id));
                    return sociatyLevelData.CurrentProgress < sociatyLevelData.AllProgress;
                }
            }
            return false;
        }
        public bool OnHasPassed(long id)
        {
            // The id must exist in LevelList here as well. With an AllProgress of 10, a progress
            // of 10 or more counts as passed.
            SociatyLevelData sociatyLevelData = this.LevelList.Find((SociatyLevelData v) => v.config.id.Equals(id));
            return sociatyLevelData.CurrentProgress >= sociatyLevelData.AllProgress;
        }
        /// <summary>
        /// Returns entries in the chapter's configured order. A level id that is absent from
        /// LevelList adds a null entry to the result.
        /// </summary>
        public List<SociatyLevelData> OnGetLevelesByChapter(SociatyChapterConfig config)
        {
            List<SociatyLevelData> list = new List<SociatyLevelData>();
            for (int i = 0; i < config.levels.Length; i++)
            {
                long levelId = config.levels[i];
                SociatyLevelData item = this.LevelList.Find((SociatyLevelData v) => v.config.id.Equals(levelId));
                list.Add(item);
            }
            return list;
        }
        public override void Dispose()
        {
            base.Dispose();
            // Only the list is cleared; the chapter config, FightCount and CurrentSociatyLevelData
            // keep their values.
            this.LevelList.Clear();
        }
    }
}
