/*
 * Picks a share URL for a given share type from the config rows that match the running platform.
 */
using System;
using System.Collections.Generic;

namespace GameLib
{   
    public class ShareUrlConfig : HonorCore.Config.Config
    {
        public readonly Def.PlatFormType PlatformType;
        public readonly ShareType ShareType;
        public readonly string URL_path;

        public static string GetUrl(ShareType shareType)
        {
            // Outside SDK mode no rows are scanned and the empty string is returned.
            if (!Main.Inst.IsSDK)
            {
                return "";
            }
            long[] ids = HonorCore.Config.ConfigManager.Instance.GetConfigSidDic<ShareUrlConfig>();
            List<string> urls = new List<string>();
            for (int i = 0; i < ids.Length; i++)
            {
                ShareUrlConfig conf = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ShareUrlConfig>(ids[i]);
                if (conf.ShareType == shareType)
                {
                    // The platform is compared as text: the enum's integer value becomes a string
                    // and must equal AppInfo.platform exactly, so value 2 matches "2".
                    if (((int)conf.PlatformType).ToString() == SDKHandler.inst.AppInfo.platform)
                    {
                        urls.Add(conf.URL_path);
                    }
                }
            }
            if (urls.Count > 0)
            {
                // When several rows match, one is picked at random. The int overload of
                // Random.Range excludes its upper bound, so every index from 0 to Count-1 can come
                // up.
                return urls[UnityEngine.Random.Range(0, urls.Count)];
            }
            return "";
        }
    }    
}
