/*
 * Row that pairs an attribute name with a double-precision display coefficient.
 */
using System;
namespace GameLib
{
    /// <summary>
    /// 战斗力显示系数
    /// </summary>
    public class RoleAttributeConfig : HonorCore.Config.Config
    {
        public readonly String name;
        public readonly double coefficient;
    }
}
