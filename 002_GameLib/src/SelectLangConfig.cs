/*
 * Holds the language-choice rows and the share-award rows. Both classes read their rows through
 * ConfigManager.Instance and keep no state of their own.
 */
using System;
namespace GameLib
{
    public class SelectLangConfig : HonorCore.Config.Config
    {
        public readonly string LangType;
        public readonly string LangName;

        /// <summary>
        /// Compares each row's LangType with lang.ToString(), the enum member name, using
        /// case-sensitive ordinal equality. It returns the id of the first match in the order
        /// GetConfigSidDic gives, or 0 when nothing matches.
        /// </summary>
        public static long GetIdByLangType(ISOLanguage lang)
        {
            string langName = lang.ToString();
            long[] ids = HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<SelectLangConfig>();
            SelectLangConfig tmpConf;
            for (int i = 0; i < ids.Length; i++)
            {
                tmpConf = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<SelectLangConfig>(ids[i]);
                if (tmpConf.LangType.Equals(langName))
                {
                    return tmpConf.id;
                }
            }
            return 0;
        }

    }


    /// <summary>
    /// 分享奖励配置文件
    /// </summary>
    public class ShareAwardConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 激活Server的id  从1开始递减
        /// </summary>
        public readonly int GetAwardCount;

        /// <summary>
        /// 通用奖励ids
        /// </summary>
        public readonly int[] Awards;

        /// <summary>
        /// 数量
        /// </summary>
        public readonly int[] AwardCounts;

        /// <summary>
        /// 获取配置
        /// </summary>
        /// <returns></returns>
        public static ShareAwardConfig GetConfig()
        {
            // Reads the row with id 1 only, so no other ShareAwardConfig row is reached through
            // this helper.
            return HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ShareAwardConfig>(1);
        }
    }

}
