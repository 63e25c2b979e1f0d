using HonorCore.Config;
namespace GameLib
{
    /// <summary>
    /// One guide step; nextId lists the following steps and faildJumpId is taken when the step
    /// fails.
    /// </summary>
    public class GuideConfig : Config
    {
        /// <summary>
        /// 下一步引导id, action = 'SKIP' 是，配表时候要添加nextId，且nextId为跳转的引导组 id
        /// </summary>
        public readonly long[] nextId;
        /// <summary>
        /// 执行失败时跳转id
        /// </summary>
        public readonly long faildJumpId;
        // 引导条件
        /// <summary>
        /// 主角等级
        /// </summary>
        public readonly int userLv;
        /// <summary>
        /// 主线关卡
        /// </summary>
        public readonly long pveId;
        /// <summary>
        /// 任务id
        /// </summary>
        public readonly long taskId;
        /// <summary>
        /// 联盟
        /// </summary>
        public readonly int unionLv;
        /// <summary>
        /// 主城
        /// </summary>
        public readonly int mainCityLv;

        // 特殊引导条件
        public readonly string[] condition;
        /// <summary>
        /// 引导动作
        /// </summary>
        public readonly string action;
        /// <summary>
        /// 引导参数
        /// </summary>
        public readonly string[][] param;
        /// <summary>
        /// 引导提示语
        /// </summary>
        public readonly string[] tips;
        /// <summary>
        /// 文本(策划备注用，客户端不使用)
        /// </summary>
        public readonly string desc;
        /// <summary>
        /// 配音
        /// </summary>
        public readonly long Voice;
        /// <summary>
        /// 延迟多少时间触发这个引导（秒）
        /// </summary>
        public readonly int DelayTime;
    }
}
