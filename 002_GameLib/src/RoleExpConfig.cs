/*
 * Experience-table row that also answers key lookups. GetUpgradeExp returns Exp as text for the
 * exact key "Exp" and null for any other key, including null.
 */
using System;
namespace GameLib
{
    /// <summary>
    /// 宠经验配置表
    /// </summary>
    public class RoleExpConfig : HonorCore.Config.Config, GameLib.IStringDataSource
    {
        /// <summary>
        /// 升级所需经验
        /// </summary>
        public readonly long Exp;

        /// <summary>
        /// 评分
        /// </summary>
        public readonly int sorce;

        public string GetUpgradeExp(string str)
        {
            if ("Exp".Equals(str))
            {
                return Exp.ToString();
            }
            return null;
        }
    }
}
