/*
 * Holds the player's PVE campaign progress as a lazily created singleton. The constructor builds
 * LevelDic from every PVE LevelConfig whose chapter style is "PT" or "JY", sorted by chapter index
 * and order, and repairs the chapter ids saved in PlayerPrefs. GetInfoFromServer and
 * PraseStarAwardInfo replace PassedLevelDic and StarAwardDic from server arrays, and the progress,
 * star and reward queries read these three collections together. The window entry points set the
 * current difficulty, chapter and level before opening the level or detail window. A day-rollover
 * event handler zeroes the fight counters in both level dictionaries.
 */
using DG.Tweening;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    public class LevelModel : ModelBase
    {
        /// <summary>
        /// Backing field for Instance; Dispose sets it back to null so the next access builds a
        /// fresh model.
        /// </summary>
        private static LevelModel _instance;

        /// <summary>
        /// Every campaign level, keyed by difficulty and sorted by chapter index then order. It is
        /// filled once in the constructor with exactly the Normal and Difficulty keys, so indexing
        /// with either key never throws once construction is done.
        /// </summary>
        public Dictionary<LevelDifficultyType, List<LevelItemData>> LevelDic = new Dictionary<LevelDifficultyType, List<LevelItemData>>();

        /// <summary>
        /// Passed levels per difficulty, filled by GetInfoFromServer and GameOverPassed. Keys are
        /// only added on demand, so a difficulty may be missing. Entries built by GetInfoFromServer
        /// are new objects, separate from those in LevelDic, which is why counters are copied
        /// across.
        /// </summary>
        public Dictionary<LevelDifficultyType, List<LevelItemData>> PassedLevelDic = new Dictionary<LevelDifficultyType, List<LevelItemData>>();

        /// <summary>
        /// Chapter id mapped to the star reward indices already claimed for it.
        /// CheckStarAwardCanGet treats these indices as 1-based positions into the chapter's
        /// StarCountArray.
        /// </summary>
        public Dictionary<long, List<int>> StarAwardDic = new Dictionary<long, List<int>>();

        private LevelDifficultyType m_currentDiffcultyType;

        /// <summary>
        /// Remembered level for the Normal difficulty. It is read and written only through
        /// GetRecordLevelItemData and SetRecordLevelItemData.
        /// </summary>
        private LevelItemData m_RecordNormalLevelItemData;

        /// <summary>
        /// Remembered level for the Difficulty difficulty. It is accessed through the same pair of
        /// methods.
        /// </summary>
        private LevelItemData m_RecordDifficultyLevelItemData;

        private LevelItemData m_currentLevelItemData;

        /// <summary>
        /// Level id that the constructor keeps out of both the Normal and Difficulty lists.
        /// </summary>
        public const long GuidLevelSid = 610000L;

        /// <summary>
        /// Set to true when OnShowLevelDetailWindow starts a request. It is cleared by the callback
        /// handed to the detail window.
        /// </summary>
        private bool m_lock;

        public bool IsFromDropMode;

        public int curusetime;

        public const int PveFormationIndex = 0;

        public eSceneType CurrentLevelType = eSceneType.PVE;

        private ChapterConfig m_currentChapter;
        /// <summary>
        /// OnShowLevelPage sets this from its showDetailWindow argument before the permission
        /// check. OnShowLevelDetailWindow always resets it to false.
        /// </summary>
        public bool NeedShowDetailWindow;

        /// <summary>
        /// Builds the model on first access. The constructor reads ConfigManager and
        /// PlayerPrefsManager, so the level, chapter and global configs must already be loaded by
        /// then.
        /// </summary>
        public static LevelModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LevelModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The setter raises FB_LevelDifChange only when the value actually changes. Assigning the
        /// current difficulty again raises nothing.
        /// </summary>
        public LevelDifficultyType CurrentDiffcultyType
        {
            get
            {
                return this.m_currentDiffcultyType;
            }
            set
            {
                if (this.m_currentDiffcultyType != value)
                {
                    this.m_currentDiffcultyType = value;
                    HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eName.FB_LevelDifChange);
                }
            }
        }

        /// <summary>
        /// Finds the first Open level of CurrentChapter in the current difficulty's sorted list and
        /// returns the entry just before it, which may belong to the previous chapter. It returns
        /// null when that chapter has no Open level or when the Open level sits at index 0.
        /// Example: with states [Passed, Open] in the chapter, it returns the Passed one.
        /// CurrentChapter must be non-null.
        /// </summary>
        public LevelItemData BeforeDestinationItemData
        {
            get
            {
                LevelItemData levelItemData = null;
                List<LevelItemData> list = this.LevelDic[this.CurrentDiffcultyType];
                for (int i = list.Count, j = 0; j < i; j++)
                {
                    if (list[j].config.chapterId == this.CurrentChapter.id && list[j].state == LevelState.Open)
                    {
                        if (j <= 0)
                        {
                            break;
                        }
                        levelItemData = list[j - 1];
                        break;
                    }
                }
                return levelItemData;
            }
        }

        /// <summary>
        /// Parses the value of GlobalConfig 64 as an int. A non-numeric value throws a
        /// FormatException.
        /// </summary>
        public int alltime()
        {
            string value = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(64L, null).value;
            return int.Parse(value);
        }

        /// <summary>
        /// Gives the player's frontier level in the current difficulty. For Difficulty it is null
        /// while IsAbleToFight fails, and no notice is shown. Otherwise it takes the first Open
        /// level. Failing that, it takes a Passed level that is directly followed by a Closed one.
        /// Failing that, it takes the last level. Example: with states [Passed, Passed, Closed,
        /// Closed] it picks index 1, and with all Passed it picks the last. An empty list throws at
        /// list[list.Count - 1].
        /// </summary>
        public LevelItemData DestinationItemData
        {
            get
            {
                LevelItemData result;
                LevelItemData levelItemData = null;
                List<LevelItemData> list = this.LevelDic[this.CurrentDiffcultyType];
                if (this.CurrentDiffcultyType == LevelDifficultyType.Difficulty && !Instance.IsAbleToFight(this.CurrentDiffcultyType, false))
                {
                    result = levelItemData;
                    return result;
                }
                bool flag = false;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].state == LevelState.Open)
                    {
                        levelItemData = list[i];
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    // The bound is Count - 1 so that list[j + 1] stays in range.
                    for (int j = 0; j < list.Count - 1; j++)
                    {
                        if (list[j].state == LevelState.Passed && list[j + 1].state == LevelState.Closed)
                        {
                            levelItemData = list[j];
                            flag = true;
                            break;
                        }
                    }
                }
                if (levelItemData == null)
                {
                    levelItemData = list[list.Count - 1];
                }
                result = levelItemData;
                return result;
            }
        }

        public LevelItemData CurrentLevelItemData
        {
            get
            {
                return this.m_currentLevelItemData;
            }
            set
            {
                this.m_currentLevelItemData = value;
            }
        }

        public ChapterConfig CurrentChapter
        {
            get
            {
                return this.m_currentChapter;
            }
            set
            {
                this.m_currentChapter = value;
            }
        }

        /// <summary>
        /// Looks up the chapter named by lastCId of the current chapter. It requires
        /// m_currentChapter to be set.
        /// </summary>
        public ChapterConfig LastChapter
        {
            get
            {
                return ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(this.m_currentChapter.lastCId, null);
            }
        }

        /// <summary>
        /// Looks up the chapter named by nextCId of the current chapter. IsThisChapterOpen reads it
        /// directly.
        /// </summary>
        public ChapterConfig NextChapter
        {
            get
            {
                return ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(this.m_currentChapter.nextCId, null);
            }
        }

        /// <summary>
        /// Replaces PassedLevelDic with the server's list. Each element is an array read in this
        /// order: level id, one field that is skipped, AllFightTimes, resetTimes and GotStarCount.
        /// Elements whose level id has no LevelConfig are dropped entirely. LevelDic itself is
        /// never rebuilt here; only the counters of its matching entries are overwritten.
        /// </summary>
        public void GetInfoFromServer(ErlArray _msg)
        {
            this.PassedLevelDic.Clear();
            ErlArray erlArray = _msg;
            for (int i = 0; i < erlArray.Value.Length; i++)
            {
                ErlArray entry = erlArray.Value[i] as ErlArray;
                int fieldIndex = 0;
                LevelItemData _data = new LevelItemData();
                string valueString = entry.Value[fieldIndex++].GetValueString();
                LevelConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(long.Parse(valueString), null);
                if (levelConfig != null)
                {
                    _data.config = levelConfig;
                    // The second field of each element is skipped without being read.
                    fieldIndex++;
                    _data.AllFightTimes = int.Parse(entry.Value[fieldIndex++].GetValueString());
                    _data.resetTimes = int.Parse(entry.Value[fieldIndex++].GetValueString());
                    _data.GotStarCount = int.Parse(entry.Value[fieldIndex++].GetValueString());
                    ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(_data.config.chapterId, null);
                    // A chapter style other than "PT" or "JY" leaves the key as end. Such a level
                    // is stored under end in PassedLevelDic, but is never synced into LevelDic,
                    // which has no end key.
                    LevelDifficultyType levelDifficultyType = LevelDifficultyType.end;
                    if (chapterConfig.style.Equals("PT"))
                    {
                        levelDifficultyType = LevelDifficultyType.Normal;
                    }
                    else if (chapterConfig.style.Equals("JY"))
                    {
                        levelDifficultyType = LevelDifficultyType.Difficulty;
                    }
                    if (!Instance.PassedLevelDic.ContainsKey(levelDifficultyType))
                    {
                        Instance.PassedLevelDic.Add(levelDifficultyType, new List<LevelItemData>());
                    }
                    Instance.PassedLevelDic[levelDifficultyType].Add(_data);
                    // Copies the server counters onto the LevelDic entry with the same level id,
                    // so the full level list shows the same fight and star values as the passed
                    // list.
                    if (Instance.LevelDic.ContainsKey(levelDifficultyType))
                    {
                        if (Instance.LevelDic[levelDifficultyType].Exists((LevelItemData v) =>
                        {
                            long levelId = v.config.id;
                            return levelId.Equals(_data.config.id);
                        }))
                        {
                            LevelItemData levelItemData = Instance.LevelDic[levelDifficultyType].Find((LevelItemData v) =>
                            {
                                long levelId = v.config.id;
                                return levelId.Equals(_data.config.id);
                            });
                            levelItemData.AllFightTimes = _data.AllFightTimes;
                            levelItemData.resetTimes = _data.resetTimes;
                            levelItemData.GotStarCount = _data.GotStarCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 解析星级奖励信息
        /// </summary>
        public void PraseStarAwardInfo(ErlArray _msg)
        {
            // Rebuilds the claimed-reward map. Each element is [chapterId, [index, ...]]. Because
            // Dictionary.Add is used, a chapter id repeated within one message throws an
            // ArgumentException.
            this.StarAwardDic.Clear();
            for (int i = 0; i < _msg.Value.Length; i++)
            {
                ErlArray _erlArray = _msg.Value[i] as ErlArray;
                long key = long.Parse(_erlArray.Value[0].GetValueString());
                ErlArray erlArray = _erlArray.Value[1] as ErlArray;
                List<int> list = new List<int>();
                for (int j = 0; j < erlArray.Value.Length; j++)
                {
                    string valueString = erlArray.Value[j].GetValueString();
                    list.Add(int.Parse(valueString));
                }
                Instance.StarAwardDic.Add(key, list);
            }
        }

        /// <summary>
        /// Normal depends only on the NormalLevel function being open. Difficulty also needs the
        /// EleteLevel function open, and no Normal level with chapterIndex 1 may still be Closed.
        /// Any other type returns true. With isNotice, a refusal shows a floating tip: either the
        /// required user level or the LevelView_1 text.
        /// </summary>
        public bool IsAbleToFight(LevelDifficultyType type, bool isNotice = false)
        {
            switch (type)
            {
                case LevelDifficultyType.Normal:
                    return FunctionModel.Instance.IsOpen(FUNCTION_ID.NormalLevel, false);
                case LevelDifficultyType.Difficulty:
                    if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.EleteLevel, false))
                    {
                        if (isNotice)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip11_0", new object[]
                            {
                                FunctionModel.Instance.GetConfig(FUNCTION_ID.EleteLevel).userLv
                            }), 0.5f, 0f, false);
                        }
                        return false;
                    }
                    // A single Closed level in the first Normal chapter is enough to keep elite
                    // levels locked.
                    List<LevelItemData> list = Instance.LevelDic[LevelDifficultyType.Normal];
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].config.chapterIndex == 1L
                            && list[i].state == LevelState.Closed)
                        {

                                if (isNotice)
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.get("LevelView_1", new object[0]), 0.5f, 0f, false);
                                }
                                return false;
                            }
                        }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Fixes the saved chapter ids first, then builds and sorts the level lists, sets the
        /// current chapter from the saved normal id and subscribes to day rollover.
        /// </summary>
        public LevelModel()
        {
            string normalLevel = PlayerPrefsManager.Instance.GetNormalLevel();
            // An empty saved value, or one that names no chapter in config, is replaced by the
            // default from GlobalConfig 112. That default is written back so later reads see it.
            if (normalLevel.Equals(string.Empty))
            {
                normalLevel = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(112L, null).value;
                PlayerPrefsManager.Instance.SetNormalLevel(normalLevel);
            }
            else
            {
                int chapterId = StringUtils.Str2Int(normalLevel);
                ChapterConfig normalChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId, null);
                if (normalChapter == null)
                {
                    normalLevel = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(112L, null).value;
                    PlayerPrefsManager.Instance.SetNormalLevel(normalLevel);
                }
            }
            // Same repair for the elite chapter, using GlobalConfig 113. The normalLevel local
            // only carries the value being written here; the normal chapter has already been saved
            // above.
            string eliteLevel = PlayerPrefsManager.Instance.GetEliteLevel();
            if (eliteLevel.Equals(string.Empty))
            {
                normalLevel = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(113L, null).value;
                PlayerPrefsManager.Instance.SetEliteLevel(normalLevel);
            }
            else
            {
                int eliteChapterId = StringUtils.Str2Int(eliteLevel);
                ChapterConfig eliteChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(eliteChapterId, null);
                if (eliteChapter == null)
                {
                    normalLevel = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(113L, null).value;
                    PlayerPrefsManager.Instance.SetEliteLevel(normalLevel.ToString());
                }
            }
            // Forces Normal before m_currentChapter is resolved, so the initial chapter always
            // comes from the saved normal id.
            this.CurrentDiffcultyType = LevelDifficultyType.Normal;
            List<LevelItemData> normalLevels = new List<LevelItemData>();
            List<LevelItemData> eliteLevels = new List<LevelItemData>();
            long[] configSidDic = ConfigManager.Instance.GetConfigSidDic<LevelConfig>();
            for (int i = 0; i < configSidDic.Length; i++)
            {
                long key = configSidDic[i];
                LevelConfig config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(key, null);
                LevelItemData item = new LevelItemData(config);
                // Only PVE levels whose chapter exists and has a non-empty style are kept. "PT"
                // levels go to the normal list, and continue skips the "JY" test for them.
                // GuidLevelSid is left out of both lists.
                if (config.type == eSceneType.PVE)
                {
                    ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(item.config.chapterId, null);
                    if (chapterConfig != null && !string.IsNullOrEmpty(chapterConfig.style))
                    {
                        if (chapterConfig.style.Equals("PT"))
                        {
                            long value = item.config.id;
							if (!value.Equals(GuidLevelSid))
                            {
								normalLevels.Add(item);
								continue;
							}
                        }
                        if (chapterConfig.style.Equals("JY"))
                        {
                            long value = item.config.id;
                            if (!value.Equals(GuidLevelSid))
                            {
                                eliteLevels.Add(item);
                            }
                        }
                    }
                }
            }
            // The chapterIndex difference is weighted by 1000 so that it outranks the order term.
            // Example: a (chapterIndex 2, order 1) against b (chapterIndex 1, order 9) gives 1000
            // + (-8)*10 = 920, so a sorts after b. Here the order term is scaled by 10; the elite
            // sort on the next line uses it unscaled.
            normalLevels.Sort((LevelItemData a, LevelItemData b) => ((int)(a.config.chapterIndex - b.config.chapterIndex) * 1000 + (a.config.order - b.config.order) * 10));
            eliteLevels.Sort((LevelItemData a, LevelItemData b) => ((int)(a.config.chapterIndex - b.config.chapterIndex) * 1000 + a.config.order - b.config.order));
            this.LevelDic.Add(LevelDifficultyType.Normal, normalLevels);
            this.LevelDic.Add(LevelDifficultyType.Difficulty, eliteLevels);
            // OnGetCurrentChapterId reads the normal id that was validated or rewritten above.
            this.m_currentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(this.OnGetCurrentChapterId(this.CurrentDiffcultyType), null);
            // Subscribes the counter reset to OnAcrossDay. Dispose removes this subscription.
            Main.Inst.GlobalEvent.AddEvent(GameLib.eName.OnAcrossDay, new EventCallBack(this.ResetLevelFightTime));
        }


        /// <summary>
        /// Calls the base Dispose, unregisters the day-rollover handler and clears the singleton
        /// field. The next Instance access then reruns the whole constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Main.Inst.GlobalEvent.RemoveEvent(GameLib.eName.OnAcrossDay, new EventCallBack(this.ResetLevelFightTime));
            _instance = null;
        }

        /// <summary>
        /// Saves the chapter id under the slot that matches its style. Styles other than "PT" and
        /// "JY" are ignored. The constructor and OnGetCurrentChapterId read these slots back.
        /// </summary>
        public void OnRecordCurrentChapterIdForLocal(ChapterConfig config)
        {
            long id = config.id;
            if (config.style == "PT")
            {
                PlayerPrefsManager.Instance.SetNormalLevel(id.ToString());
            }
            else if (config.style == "JY")
            {
                PlayerPrefsManager.Instance.SetEliteLevel(id.ToString());
            }
        }

        /// <summary>
        /// Returns the saved chapter id for the difficulty, or the configured default when nothing
        /// is saved. For any type other than Normal or Difficulty, savedChapterId stays "" and
        /// long.Parse throws a FormatException. A non-numeric saved value throws the same way.
        /// </summary>
        public long OnGetCurrentChapterId(LevelDifficultyType type)
        {
            string savedChapterId = "";
            if (type == LevelDifficultyType.Normal)
            {
                savedChapterId = PlayerPrefsManager.Instance.GetNormalLevel();
                if (string.IsNullOrEmpty(savedChapterId))
                {
                    return StringUtils.Str2Long(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(112L, null).value);
                }
            }
            else if (type == LevelDifficultyType.Difficulty)
            {
                savedChapterId = PlayerPrefsManager.Instance.GetEliteLevel();
                if (string.IsNullOrEmpty(savedChapterId))
                {
                    return StringUtils.Str2Long(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(113L, null).value);
                }
            }
            return long.Parse(savedChapterId);
        }

        /// <summary>
        /// 判断是否是第一张章节
        /// </summary>
        public bool IsTheFirstChapter(ChapterConfig config, LevelDifficultyType type)
        {
            // Compares against the chapter of the first level in the sorted list for that
            // difficulty. An empty list throws.
            bool result = false;
            List<LevelItemData> list = this.LevelDic[type];
            result = (config.id == list[0].config.chapterId);
            return result;
        }

        /// <summary>
        /// 判断是否是最后一章,并且判断下章是否开启
        /// </summary>
        public bool IsTheLastChapter(ChapterConfig config, LevelDifficultyType type)
        {
            // Returns true when the chapter owns the last sorted level. It also returns true when
            // a later chapter exists but its IsOpen is false. Example: a middle chapter whose next
            // chapter is not open yields true. Only a non-last chapter with an open successor
            // yields false.
            bool result = false;
            List<LevelItemData> list = this.LevelDic[type];
            result = (config.id == list[list.Count - 1].config.chapterId);
            bool nextChapterOpen = !result;
            if (!result)
            {
                ChapterConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(config.nextCId, null);
                nextChapterOpen = configFromDic.IsOpen;
            }
            return !nextChapterOpen;
        }

        /// <summary>
        /// 判断当前最新关卡是否大于此章节
        /// </summary>
        public bool IsThisChapterActived(long chapterId)
        {
            // Compares chapter ids numerically against the chapter of DestinationItemData. When
            // that property returns null (elite still locked) this throws.
            return DestinationItemData.config.chapterId >= chapterId;
        }

        /// <summary>
        /// 获取下章开启等级  判断下一章节是否开启
        /// </summary>
        public bool IsThisChapterOpen(long chapterId)
        {
            // The result comes only from the openLevel of CurrentChapter's next chapter, compared
            // with the player's level.
            return NextChapter.openLevel <= PlayerModel.Inst.Lv;
        }
        /// <summary>
        /// 判断该关卡是否已经开启
        /// </summary>
        public bool OnIsOpen(long id)
        {
            // A level is open when its config exists and its lastId level has been passed. Since
            // OnHasPassed treats 0 as passed, a level whose lastId is 0 is always open.
            LevelConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(id, null);
            return configFromDic != null && this.OnHasPassed(configFromDic.lastId);
        }


        /// <summary>
        /// True only when every LevelConfig whose chapterId matches appears in the passed list for
        /// that chapter's difficulty. Example: a chapter with 3 levels of which 2 are passed
        /// returns false. A missing difficulty key returns false; a chapter with no levels returns
        /// true once the key exists.
        /// </summary>
        public bool HasPassedChapterBy(long _ChapterID)
        {
            ChapterConfig   configFromDic = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(_ChapterID, null);
            LevelDifficultyType levelDifficultyType = LevelDifficultyType.end;
            if (configFromDic.style.Equals("PT"))
            {
                levelDifficultyType = LevelDifficultyType.Normal;
            }
            else if (configFromDic.style.Equals("JY"))
            {
                levelDifficultyType = LevelDifficultyType.Difficulty;
            }
            if (!PassedLevelDic.ContainsKey(levelDifficultyType))
            {
                return false;
            }
            List<LevelItemData> FilterLevelItemData = new List<LevelItemData>();
            FilterLevelItemData = PassedLevelDic[levelDifficultyType];
            List<LevelConfig> filterLevelConfig = new List<LevelConfig>();
            filterLevelConfig = GetChapterContainLevelItemBy(_ChapterID);
            for (int i = 0; i < filterLevelConfig.Count; i++)
            {
                if (!IsInThisLevelItemData(filterLevelConfig[i].id, FilterLevelItemData))
                {
                    return false;
                }
                continue;
            }
            return true;
        }

        /// <summary>
        /// Linear search by level id. It stops at the first match.
        /// </summary>
        private bool IsInThisLevelItemData(long _CheckLevelID, List<LevelItemData> _FilterLevelItemData)
        {
            for (int i = 0; i < _FilterLevelItemData.Count; i++)
            {
                if (_FilterLevelItemData[i].config.id == _CheckLevelID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans every LevelConfig in config, not just PVE ones, and does not exclude GuidLevelSid.
        /// It runs in full on each call.
        /// </summary>
        private List<LevelConfig> GetChapterContainLevelItemBy(long _ChapterID)
        {
            List<LevelConfig> _filterList = new List<LevelConfig>();
            long[] configSidDic = ConfigManager.Instance.GetConfigSidDic<LevelConfig>();
            {
                LevelConfig configFromDic;
                for (int i = 0; i < configSidDic.Length; i++)
                {
                    configFromDic = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(configSidDic[i], null);
                    if (configFromDic.chapterId == _ChapterID)
                    {
                        _filterList.Add(configFromDic);
                    }
                }
            }
            return _filterList;
        }



        /// <summary>
        /// 判断关卡是否已经通关
        /// </summary>
        public bool OnHasPassed(long levelId)
        {
            // A level id of 0 means there is no prerequisite and counts as passed. Any other id is
            // searched across all difficulties.
            if (levelId.Equals(0L))
            {
                return true;
            }
            if (this.PassedLevelDic.Count.Equals(0))
            {
                return false;
            }
            foreach (List<LevelItemData> current in this.PassedLevelDic.Values)
            {
                for (int i = 0; i < current.Count; i++)
                {
                    long value = current[i].config.id;
                    if (value.Equals(levelId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 玩家完成关卡后的保存玩家通关数据
        /// </summary>
        public void GameOverPassed(LevelItemData data)
        {
            // Files the level under CurrentDiffcultyType, not under its chapter's style, so the
            // caller must set the difficulty first. An existing entry only keeps the higher star
            // count; its other fields stay as they were. A new level is added as the same object
            // that was passed in.
            if (this.PassedLevelDic.ContainsKey(this.CurrentDiffcultyType))
            {
                if (this.PassedLevelDic[this.CurrentDiffcultyType].Exists((LevelItemData v) =>
                {
                    long levelId = v.config.id;
                    return levelId.Equals(data.config.id);
                }))
                {
                    LevelItemData levelItemData = this.PassedLevelDic[this.CurrentDiffcultyType].Find((LevelItemData v) =>
                    {
                        long levelId = v.config.id;
                        return levelId.Equals(data.config.id);
                    });
                    if (data.GotStarCount > levelItemData.GotStarCount)
                    {
                        levelItemData.GotStarCount = data.GotStarCount;
                    }
                }
                else
                {
                    this.PassedLevelDic[this.CurrentDiffcultyType].Add(data);
                }
                return;
            }
            this.PassedLevelDic.Add(this.CurrentDiffcultyType, new List<LevelItemData>());
            this.PassedLevelDic[this.CurrentDiffcultyType].Add(data);
        }
        /// <summary>
        /// 获取章节所需总星数
        /// </summary>
        public int OnChapterNeedStarCount(long chapterId)
        {
            // Reads needStarCount from the chapter config. A missing chapter throws.
            ChapterConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId, null);
            return configFromDic.needStarCount;
        }

        /// <summary>
        /// Adds up GotStarCount over the passed levels of that chapter within its difficulty.
        /// Example: two passed levels with 3 and 2 stars give 5. The result is 0 when that
        /// difficulty has no passed entry yet.
        /// </summary>
        public int OnGetCurrentChapterStarCount(long chapterId)
        {
            ChapterConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId, null);
            LevelDifficultyType levelDifficultyType = LevelDifficultyType.end;
            if (configFromDic.style.Equals("PT"))
            {
                levelDifficultyType = LevelDifficultyType.Normal;
            }
            else if (configFromDic.style.Equals("JY"))
            {
                levelDifficultyType = LevelDifficultyType.Difficulty;
            }
            int starCount = 0;
            if (!this.PassedLevelDic.ContainsKey(levelDifficultyType))
            {
                return starCount;
            }
            List<LevelItemData> list = this.PassedLevelDic[levelDifficultyType];
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].config.chapterId.Equals(chapterId))
                {
                    starCount += list[i].GotStarCount;
                }
            }
            return starCount;
        }

        /// <summary>
        /// 根据玩家已通关的关卡数据计算章节进度
        /// </summary>
        public float OnChapterProgress(long chapterId)
        {
            // Earned stars divided by required stars. Example: 3 of 9 gives about 0.333. It
            // returns 0 while nothing has been passed. A needStarCount of 0 yields Infinity or NaN
            // through float division.
            if (this.PassedLevelDic.Count.Equals(0))
            {
                return 0f;
            }
            int currentStar = this.OnGetCurrentChapterStarCount(chapterId);
            return (float)currentStar / (float)this.OnChapterNeedStarCount(chapterId);
        }

        /// <summary>
        /// 获取该章节下面所有是的关卡数据
        /// </summary>
        public List<LevelItemData> OnGetLevelesByChapter(LevelDifficultyType type, long chapterId)
        {
            // Returns the matching LevelDic entries in a new list, in sorted order. The list can
            // be empty.
            List<LevelItemData> levels = new List<LevelItemData>();
            List<LevelItemData> allLevels = this.LevelDic[type];
            for (int i = 0; i < allLevels.Count; i++)
            {
                if (allLevels[i].config.chapterId.Equals(chapterId))
                {
                    levels.Add(allLevels[i]);
                }
            }
            return levels;
        }
        /// <summary>
        /// 在当前难度的已通关数据中按关卡Id查找该关卡数据
        /// </summary>
        public LevelItemData OnGetLevelItemDataInPassedDic(long levelId)
        {
            // Throws KeyNotFoundException if the current difficulty has no passed entry yet.
            // Returns null when the id is not found.
            List<LevelItemData> list = this.PassedLevelDic[this.CurrentDiffcultyType];
            for (int i = 0; i < list.Count; i++)
            {
                long value = list[i].config.id;
                if (value.Equals(levelId))
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the list from the level's chapter style, and falls back to Normal for unknown
        /// styles. It returns null when the id is not in that list, for example GuidLevelSid. A
        /// level id with no config throws.
        /// </summary>
        public LevelItemData GetLevelItemData(long levelId)
        {
            LevelConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(levelId, null);
            LevelDifficultyType levelDiffcultByLevelId = this.GetLevelDiffcultByLevelId(configFromDic);
            List<LevelItemData> list = this.LevelDic[levelDiffcultByLevelId];
            for (int i = 0; i < list.Count; i++)
            {
                long value = list[i].config.id;
                if (value.Equals(levelId))
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// With an id, the difficulty comes from the level's chapter style and overrides _type. If
        /// IsAbleToFight allows it, the difficulty, chapter and current level are set before
        /// LevelWindow opens. With -1, only the difficulty is set and the window opens. A refusal
        /// shows the tip and opens nothing.
        /// </summary>
        public void OnShowLevelPage(long id = -1L, bool showDetailWindow = false, LevelDifficultyType _type = LevelDifficultyType.Normal, ELoadType loadType = ELoadType.Default)
        {
            if (id != -1L)
            {
                this.NeedShowDetailWindow = showDetailWindow;
                LevelConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(id, null);
                ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(levelConfig.chapterId, null);
                if (chapterConfig.style.Equals("PT"))
                {
                    _type = LevelDifficultyType.Normal;
                }
                else if (chapterConfig.style.Equals("JY"))
                {
                    _type = LevelDifficultyType.Difficulty;
                }
                if (this.IsAbleToFight(_type, true))
                {
                    this.CurrentDiffcultyType = _type;
                    this.m_currentChapter = chapterConfig;
                    List<LevelItemData> list = this.LevelDic[this.CurrentDiffcultyType];
                    // i holds the list count; j is the index that walks the list.
                    for (int i = list.Count, j = 0; j < i; j++)
                    {
                        long value = list[j].config.id;
                        if (value.Equals(id))
                        {
                            this.m_currentLevelItemData = list[j];
                            break;
                        }
                    }
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelWindow, loadType, new object[0]);
                }
            }
            else if (this.IsAbleToFight(_type, true))
            {
                this.CurrentDiffcultyType = _type;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelWindow, loadType, new object[0]);
            }
        }

        /// <summary>
        /// Does not call IsAbleToFight. With an id it sets the chapter, difficulty and current
        /// level. With -1 it relies on CurrentLevelItemData already being set. The detail window
        /// opens only after the enemy formation reply arrives. m_lock stays true until the window
        /// invokes _callBack.
        /// </summary>
        public void OnShowLevelDetailWindow(long id = -1L, bool isCheckStory = false)
        {
            LevelDifficultyType _type = LevelDifficultyType.Normal;
            if (id != -1L)
            {
                LevelConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(id, null);
                ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(levelConfig.chapterId, null);
                _type = LevelDifficultyType.Normal;
                if (chapterConfig.style.Equals("PT"))
                {
                    _type = LevelDifficultyType.Normal;
                }
                else if (chapterConfig.style.Equals("JY"))
                {
                    _type = LevelDifficultyType.Difficulty;
                }
                this.m_currentChapter = chapterConfig;
                this.CurrentDiffcultyType = _type;
                List<LevelItemData> list = this.LevelDic[this.CurrentDiffcultyType];
                for (int i = list.Count, j = 0; j < i; j++)
                {
                    long value = list[j].config.id;
                    if (value.Equals(id))
                    {
                        this.m_currentLevelItemData = list[j];
                        break;
                    }
                }
            }
            this.NeedShowDetailWindow = false;
            this.m_lock = true;
            CallBack _callBack = delegate
            {
                this.m_lock = false;
            };
            // If the detail window is already open, it is first told to refresh through
            // LevelDetailUpdate.
            if (ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.LevelDetailWindow))
            {
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.LevelDetailUpdate);
            }
            // Below the level's openLevel, no request is made and only the required level is
            // shown.
            if (PlayerModel.Inst.Lv >= Instance.CurrentLevelItemData.config.openLevel)
            {
                FightNet net = GameNetBase.getNet<FightNet>();
                net.GetEnemyFormationInfo((int)Instance.CurrentLevelItemData.config.id, delegate (ErlList erl)
                {
                    // Stores the server's enemy formation on the current level so the detail
                    // window can read it.
                    Instance.CurrentLevelItemData.CurLevelEnemyDataList = erl;
                    bool isHadStory = false;
                    if (isCheckStory)
                    {
                        // When CheckAndExecute reports a story, the window is opened from its
                        // completion callback. Otherwise the block below opens it directly, so it
                        // opens exactly once per path.
                        isHadStory = StoryNodeManager.Instance.CheckAndExecute(PlotType.CheckPointType, null, delegate
                        {
                            ShowWindowManager.Instance.GotoUI(Def.eWindowType.LevelDetailWindow, false, null, ELoadType.Default, new object[]
                            {
                                _callBack
                            });
                        }, new object[]
                        {
                            Instance.CurrentChapter.id,
                            Instance.CurrentLevelItemData.config.id
                        });
                    }
                    if (!isHadStory)
                    {
                        ShowWindowManager.Instance.GotoUI(Def.eWindowType.LevelDetailWindow, false, null, ELoadType.Default, new object[]
                        {
                            _callBack
                        });
                    }

                });
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("LevelView_6", new object[]
				{
					Instance.CurrentLevelItemData.config.openLevel
				}), 0.5f, 0f, false);
            }
        }

        /// <summary>
        /// Unknown styles map to Normal here, whereas the server parsers map them to end.
        /// </summary>
        public LevelDifficultyType GetDifficultType(long chapterId)
        {
            ChapterConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId, null);
            if (configFromDic.style.Equals("PT"))
            {
                return LevelDifficultyType.Normal;
            }
            if (configFromDic.style.Equals("JY"))
            {
                return LevelDifficultyType.Difficulty;
            }
            return LevelDifficultyType.Normal;
        }

        /// <summary>
        /// Collects the distinct chapter ids of the passed levels, in the order first seen. The
        /// list is empty when the difficulty has no entry.
        /// </summary>
        public List<long> GetPassChapterListByDifficultType(LevelDifficultyType type)
        {
            List<long> chapterIds = new List<long>();
            if (!this.PassedLevelDic.ContainsKey(type))
            {
                return chapterIds;
            }
            List<LevelItemData> passedLevels = this.PassedLevelDic[type];
            if (passedLevels != null)
            {
                for (int i = 0; i < passedLevels.Count; i++)
                {
                    long item = passedLevels[i].config.chapterId;
                    if (!chapterIds.Contains(item))
                    {
                        chapterIds.Add(item);
                    }
                }
            }
            return chapterIds;
        }

        /// <summary>
        /// True if any chapter with a passed level in this difficulty still has a star reward that
        /// can be claimed.
        /// </summary>
        public bool CheckHasAwardCanGet(LevelDifficultyType type)
        {
            List<long> passChapterListByDifficultType = this.GetPassChapterListByDifficultType(type);
            for (int i = 0; i < passChapterListByDifficultType.Count; i++)
            {
                long passedChapterId = passChapterListByDifficultType[i];
                if (type == this.GetDifficultType(passedChapterId) && this.CheckChapterAwardEnableGet(passedChapterId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same check as CheckHasAwardCanGet, limited to passed chapters whose id is numerically
        /// smaller than chapterId.
        /// </summary>
        public bool CheckHasAwardCanGetBeforeTheChapter(long chapterId)
        {
            LevelDifficultyType difficultType = this.GetDifficultType(chapterId);
            List<long> passChapterListByDifficultType = this.GetPassChapterListByDifficultType(difficultType);
            for (int i = 0; i < passChapterListByDifficultType.Count; i++)
            {
                long passedChapterId = passChapterListByDifficultType[i];
                if (difficultType == this.GetDifficultType(chapterId) && passedChapterId < chapterId && this.CheckChapterAwardEnableGet(passedChapterId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same check, limited to passed chapters whose id is numerically larger than chapterId.
        /// </summary>
        public bool CheckHasAwardCanGetAfterTheChapter(long chapterId)
        {
            LevelDifficultyType difficultType = this.GetDifficultType(chapterId);
            List<long> passChapterListByDifficultType = this.GetPassChapterListByDifficultType(difficultType);
            for (int i = 0; i < passChapterListByDifficultType.Count; i++)
            {
                long passedChapterId = passChapterListByDifficultType[i];
                if (difficultType == this.GetDifficultType(chapterId) && passedChapterId > chapterId && this.CheckChapterAwardEnableGet(passedChapterId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// index is 1-based. A reward already listed in StarAwardDic returns false; otherwise the
        /// earned stars must reach StarCountArray[index - 1]. Example: thresholds [3, 6, 9], 7
        /// stars and index 2 give true unless 2 was claimed. An index of 0 or past the array end
        /// throws.
        /// </summary>
        public bool CheckStarAwardCanGet(long chapterId, int index)
        {
            if (this.StarAwardDic.ContainsKey(chapterId) && this.StarAwardDic[chapterId].Contains(index))
            {
                return false;
            }
            int starCount = this.OnGetCurrentChapterStarCount(chapterId);
            ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId, null);
            return starCount >= chapterConfig.StarCountArray[index - 1];
        }

        /// <summary>
        /// A chapter with a claim record holding fewer than 3 indices is checked index by index. A
        /// chapter with no record is true as soon as any threshold is reached. A record with 3 or
        /// more indices returns false.
        /// </summary>
        public bool CheckChapterAwardEnableGet(long chapterId)
        {
            if (this.StarAwardDic.ContainsKey(chapterId) && this.StarAwardDic[chapterId].Count < 3)
            {
                int starCount = this.OnGetCurrentChapterStarCount(chapterId);
                ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId, null);
                for (int i = 0; i < chapterConfig.StarCountArray.Length; i++)
                {
                    if (this.CheckStarAwardCanGet(chapterId, i + 1))
                    {
                        return true;
                    }
                }
            }
            else if (!this.StarAwardDic.ContainsKey(chapterId))
            {
                int starCount = this.OnGetCurrentChapterStarCount(chapterId);
                ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId, null);
                for (int j = 0; j < chapterConfig.StarCountArray.Length; j++)
                {
                    if (starCount >= chapterConfig.StarCountArray[j])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks every chapter that has a passed level, in both difficulties.
        /// </summary>
        public bool CheckChapterAwardEnableGet()
        {
            List<long> list = new List<long>();
            list.AddRange(this.GetPassChapterListByDifficultType(LevelDifficultyType.Normal));
            list.AddRange(this.GetPassChapterListByDifficultType(LevelDifficultyType.Difficulty));
            for (int i = 0; i < list.Count; i++)
            {
                if (this.CheckChapterAwardEnableGet(list[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the level remembered for that difficulty. Other types return null.
        /// </summary>
        public LevelItemData GetRecordLevelItemData(LevelDifficultyType type)
        {
            if (type == LevelDifficultyType.Normal)
            {
                return this.m_RecordNormalLevelItemData;
            }
            if (type == LevelDifficultyType.Difficulty)
            {
                return this.m_RecordDifficultyLevelItemData;
            }
            return null;
        }

        /// <summary>
        /// Stores the level for Normal or Difficulty. Other types are ignored.
        /// </summary>
        public void SetRecordLevelItemData(LevelDifficultyType type, LevelItemData data)
        {
            if (type == LevelDifficultyType.Normal)
            {
                this.m_RecordNormalLevelItemData = data;
                return;
            }
            if (type == LevelDifficultyType.Difficulty)
            {
                this.m_RecordDifficultyLevelItemData = data;
            }
        }

        public LevelDifficultyType GetLevelDiffcultByLevelId(LevelConfig levelConfig)
        {
            long chapterId = levelConfig.chapterId;
            return this.GetDifficultType(chapterId);
        }

        /// <summary>
        /// Passed levels can always be jumped to. Open levels can be jumped to only once the
        /// player's level reaches openLevel. Closed or unknown levels cannot.
        /// </summary>
        public bool CheckEnableJump(long levelId)
        {
            LevelItemData levelItemData = this.GetLevelItemData(levelId);
            return levelItemData != null && ((levelItemData.state == LevelState.Open && PlayerModel.Inst.Lv >= this.GetLevelItemData(levelId).config.openLevel) || levelItemData.state == LevelState.Passed);
        }

        /// <summary>
        /// Runs on OnAcrossDay. It zeroes AllFightTimes and resetTimes in both dictionaries, since
        /// their entries are separate objects after GetInfoFromServer, then raises LevelTimeUpdate
        /// so views refresh.
        /// </summary>
        public void ResetLevelFightTime(params object[] args)
        {
            foreach (KeyValuePair<LevelDifficultyType, List<LevelItemData>> current in this.PassedLevelDic)
            {
                for (int i = 0; i < current.Value.Count; i++)
                {
                    current.Value[i].AllFightTimes = 0;
                    current.Value[i].resetTimes = 0;
                }
            }
            foreach (KeyValuePair<LevelDifficultyType, List<LevelItemData>> levelEntry in this.LevelDic)
            {
                for (int i = 0; i < levelEntry.Value.Count; i++)
                {
                    levelEntry.Value[i].AllFightTimes = 0;
                    levelEntry.Value[i].resetTimes = 0;
                }
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.LevelTimeUpdate);
        }
    }
}
