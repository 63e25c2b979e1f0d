/*
 * Pairs one level's config with the player's progress on it. State is queried from
 * LevelModel.Instance by config id on every read, and difficulty comes from the chapter config's
 * style, so both need config set by the one-argument constructor.
 */
using System;
using HonorCore.Config;
using HonorCore.Net.Erl;
namespace GameLib
{
	public class LevelItemData
	{
		public int AllFightTimes{ get; set; }
		public LevelConfig config;
		public int resetTimes;
		public ErlList CurLevelEnemyDataList;
		private int m_getStarCount;

        public int GotStarCount
        {
            get { return m_getStarCount;
            }
            set { m_getStarCount = value;}
        }

		public bool CanSweep
		{
            get
            {
                // One earned star is enough; the default zero leaves sweeping off.
                return this.GotStarCount >= 1;
            }
        }

		public LevelState state
		{
			get
			{
				// Passed is checked first, so a level both passed and open reports Passed.
				if (LevelModel.Instance.OnHasPassed(config.id))
				{
					return LevelState.Passed;
				}
				else if (LevelModel.Instance.OnIsOpen(this.config.id))
				{
					return LevelState.Open;
				}

				return LevelState.Closed;
			}
		}

		public LevelItemData(LevelConfig config)
		{
			this.config = config;
		}

        public LevelDifficultyType DifficultyType
        {
            get
            {
                var chapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig> (this.config.chapterId, null);
                if (chapter != null) {
                    if (chapter.style.Equals("PT"))
                    {
                        return LevelDifficultyType.Normal;
                    }
                    else if (chapter.style.Equals("JY"))
                    {
                        return LevelDifficultyType.Difficulty;
                    }
                }
                // Reached when the chapter is not found or its style matches neither value.
                return LevelDifficultyType.end;
            }
        }

		public LevelItemData()
		{
		}

	}
}
