/*
 * Holds per-variant model, UI model and effect path arrays for a unit, together with audio ids and
 * display factors. The three path getters share one rule that turns a level into an index into the
 * bands of levels, then read that index from the chosen array. Each path array they use must
 * therefore be at least as long as the highest index that rule can produce.
 */
namespace GameLib
{
    /// <summary>
    /// 将领模型表
    /// </summary>
    public class RoleViewConfig : HonorCore.Config.Config
    {
        public readonly string name;
        /// <summary>
        /// 缩放比
        /// </summary>
        public readonly float scale = 1f;
        /// <summary>
        /// 0 - 无模型资源，1 - 表示除了TA，2 - 表示TA
        /// </summary>
        public readonly int modelType;
        /// <summary>
        /// 将领等级列表
        /// </summary>
        public readonly int[] levels;

        /// <summary>
        /// 模型路径
        /// </summary>
        public readonly string[] modelPathslan;

        public readonly string[] modelPathshong;

        public readonly string[] modelPathzhucheng;

        /// <summary>
        /// UI界面模型
        /// </summary>
        public readonly string[] uiModelPathslan;

        public readonly string[] uiModelPathshong;

        /// <summary>
        /// 将领阴影比例
        /// </summary>
        public readonly float shadowscale;

        /// <summary>
        /// 死亡显示剩余时间比例
        /// </summary>
        public readonly string[] deathAnim;

        /// <summary>
        /// 界面显示SpineUI
        /// </summary>
        public readonly string[] uiShowModel;
        public readonly string[] headEffect;
        public readonly string[] bodyEffect;
        /// <summary>
        /// 移动音效
        /// </summary>
        public readonly long moveAudio;

        /// <summary>
        /// 升星音效
        /// </summary>
        public readonly long starAudio;

        /// <summary>
        /// 攻击音效 大地图用
        /// </summary>
        public readonly long attackAudio;

        /// <summary>
        /// 攻击次数
        /// </summary>
        public readonly float attackTime = 1f;

        /// <summary>
        /// Converts level into a band index, then reads modelPathslan, modelPathshong or
        /// modelPathzhucheng for type 0, 1 or 2. Any other type logs an error and returns null,
        /// while an index past the chosen array's end throws. With levels [1, 10, 20], level 0 or 1
        /// gives 0, 10 or 15 gives 1, and 25 gives 2.
        /// </summary>
        public string GetModelPath(int type, int level = -1)
        {
            int lv = 0;
            // The default -1, a null levels or an empty levels skips banding and keeps index 0, so
            // such rows need only one entry per path array.
            if (level != -1 && levels != null && levels.Length > 0)
            {
                if (level <= levels[0])
                {
                    lv = 0;
                }
                else if (level >= levels[levels.Length - 1])
                {
                    lv = levels.Length - 1;
                }
                else
                {
                    // This branch is reached only when level lies strictly between the first and
                    // last entries. With levels sorted ascending, a band is found before i reaches
                    // the last element, so levels[i + 1] stays in range.
                    for (int i = 0; i < levels.Length; i++)
                    {
                        if (level >= levels[i] && level < levels[i + 1])
                        {
                            lv = i;
                            break;
                        }
                    }                    
                }
            }


            // The type picks the array only after banding, so the same level index is applied to
            // whichever variant is requested.
            switch (type)
            {
                case 0:
                    return modelPathslan[lv];
                case 1:
                    return modelPathshong[lv];
                case 2:
                    return modelPathzhucheng[lv];
            }

            HonorCore.Log.Error("配置表RoleViewConfig ===> modelPath字段，未定义 type = " + type + "类型的路径!");
            return null;
        }

        /// <summary>
        /// Uses the same banding as GetModelPath, but only types 0 and 1 exist here and they read
        /// the UI path arrays. Type 2 or any other type logs the error and returns null.
        /// </summary>
        public string GetUIShowModelPath(int type, int level = -1)
        {
            int lv = 0;
            if (level != -1 && levels != null && levels.Length > 0)
            {
                if (level <= levels[0])
                {
                    lv = 0;
                }
                else if (level >= levels[levels.Length - 1])
                {
                    lv = levels.Length - 1;
                }
                else
                {
                    for (int i = 0; i < levels.Length; i++)
                    {
                        if (level >= levels[i] && level < levels[i + 1])
                        {
                            lv = i;
                            break;
                        }
                    }
                }
            }

            switch (type)
            {
                case 0:
                    return uiModelPathslan[lv];
                case 1:
                    return uiModelPathshong[lv];
            }

            HonorCore.Log.Error("配置表RoleViewConfig ===> modelPath字段，未定义 type = " + type + "类型的路径!");
            return null;
        }

        /// <summary>
        /// Uses the same banding with no type choice and reads uiShowModel at the band index. An
        /// index past its end throws instead of returning null.
        /// </summary>
        public string GetDragonUIShowModelPath(int level = -1)
        {
            int lv = 0;
            if (level != -1 && levels != null && levels.Length > 0)
            {
                if (level <= levels[0])
                {
                    lv = 0;
                }
                else if (level >= levels[levels.Length - 1])
                {
                    lv = levels.Length - 1;
                }
                else
                {
                    for (int i = 0; i < levels.Length; i++)
                    {
                        if (level >= levels[i] && level < levels[i + 1])
                        {
                            lv = i;
                            break;
                        }
                    }
                }
            }

            return uiShowModel[lv];
        }
    }
}
