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
                // One day in seconds.
                long result = 86400L;
                return result;
            }
        }
        public int RemainFightCount
        {
            get
            {
                // Goes negative if the server reports more fights than the cap of 2.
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
            this.LevelList.Clear();
            int num = 0;
            // Record layout: chapter id, then a list of [level id, progress] pairs, then the fight
            // count, read in that order by the running index.
            long num2 = StringUtils.Str2Long(erlArray.Value[num++].GetValueString());
            this.CurrentSociatyChapterConfig = ConfigManager.Instance.GetConfigFromDic<SociatyChapterConfig>(num2, null);
            ErlArray erlArray2 = erlArray.Value[num++] as ErlArray;
            List<SociatyLevelData> list = new List<SociatyLevelData>();
            for (int i = 0; i < erlArray2.Value.Length; i++)
            {
                SociatyLevelData item = new SociatyLevelData();
                ErlArray erlArray3 = erlArray2.Value[i] as ErlArray;
                item.config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(StringUtils.Str2Long(erlArray3.Value[0].GetValueString()), null);
                int num3 = StringUtils.Str2Int(erlArray3.Value[1].GetValueString());
                // A progress of -1 means the level is finished, so it is stored as the level's
                // full progress.
                if (num3.Equals(-1))
                {
                    item.CurrentProgress = item.AllProgress;
                }
                else
                {
                    item.CurrentProgress = (float)num3;
                }
                list.Add(item);
            }
            this.FightCount = StringUtils.Str2Int(erlArray.Value[num++].GetValueString());
            SociatyLevelData sociatyLevelData = null;
            // Empty level list leaves this null, which turns off the backfill of earlier chapters
            // below.
            if (list.Count > 0)
            {
                sociatyLevelData = list[0];
            }
            // LevelList gets one entry per level of every configured chapter, in config order, so
            // lookups by id work for all chapters.
            long[] configSidDic = ConfigManager.Instance.GetConfigSidDic<SociatyChapterConfig>();
            for (int j = 0; j < configSidDic.Length; j++)
            {
                SociatyChapterConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<SociatyChapterConfig>(configSidDic[j], null);
                for (int k = 0; k < configFromDic.levels.Length; k++)
                {
                    long num4 = configFromDic.levels[k];
                    LevelConfig configFromDic2 = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(num4, null);
                    SociatyLevelData sociatyLevelData2 = new SociatyLevelData();
                    sociatyLevelData2.config = configFromDic2;
                    for (int l = 0; l < list.Count; l++)
                    {
                        // A level from the record replaces the fresh entry, keeping the server's
                        // progress.
                        if (num4.Equals(list[l].config.id))
                        {
                            sociatyLevelData2 = null;
                            sociatyLevelData2 = list[l];
                            break;
                        }
                    }
                    // Levels with an id below the first recorded level, in chapters before the
                    // current one, count as completed even when the record left them out.
                    if (sociatyLevelData != null && num4 < sociatyLevelData.config.id && configFromDic.id < this.CurrentSociatyChapterConfig.id)
                    {
                        sociatyLevelData2.CurrentProgress = sociatyLevelData2.AllProgress;
                    }
                    this.LevelList.Add(sociatyLevelData2);
                }
            }
        }
        public bool OnIsOpen(long id)
        {
            // Only levels of the current chapter can be open; an unfinished level of an earlier
            // chapter reads as closed.
            for (int i = 0; i < this.CurrentSociatyChapterConfig.levels.Length; i++)
            {
                if (id.Equals(this.CurrentSociatyChapterConfig.levels[i]))
                {
                    // Find returns null for an id missing from LevelList, which would throw here.
                    SociatyLevelData sociatyLevelData = this.LevelList.Find((SociatyLevelData v) => v.config.id.Equals(id));
                    return sociatyLevelData.CurrentProgress < sociatyLevelData.AllProgress;
                }
            }
            return false;
        }
        public bool OnHasPassed(long id)
        {
            SociatyLevelData sociatyLevelData = this.LevelList.Find((SociatyLevelData v) => v.config.id.Equals(id));
            return sociatyLevelData.CurrentProgress >= sociatyLevelData.AllProgress;
        }
        public List<SociatyLevelData> OnGetLevelesByChapter(SociatyChapterConfig config)
        {
            List<SociatyLevelData> list = new List<SociatyLevelData>();
            for (int i = 0; i < config.levels.Length; i++)
            {
                long _id = config.levels[i];
                // A level missing from LevelList is added as null, so the list always matches
                // config.levels in length and order.
                SociatyLevelData item = this.LevelList.Find((SociatyLevelData v) => v.config.id.Equals(_id));
                list.Add(item);
            }
            return list;
        }
        public override void Dispose()
        {
            base.Dispose();
            this.LevelList.Clear();
        }
    }
}
