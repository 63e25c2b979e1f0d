/*
 * Config row holding int arrays for the progress and info panels of map function UI.
 */
using HonorCore.Config;

namespace GameLib
{
    public class MapFuncUIConfig : Config
    {
        // 功能UI
        // 进度条信息/进度条/探索进度
        public readonly int[] ProgressInfoPanel;
        // 信息面板
        public readonly int[] InfoPanel;
    }
}
