using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Costs of raising a hero's soldiers, read from SoldierConfig.
    /// </summary>
    public class SoldierModel
    {
        private static SoldierModel instance;

        public static SoldierModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SoldierModel();
                }
                return instance;
            }
        }

        public SoldierConfig GetSoldierConfigByID(long sid)
        {
            return ConfigManager.Instance.GetConfigFromDic<SoldierConfig>(sid);
        }

        /// <summary>
        /// Wealth (item 90005) to raise the soldier from starLv; 0 at the max star.
        /// </summary>
        public int GetUpStarMoneyCost(SoldierConfig config, int starLv)
        {
            if (config == null || config.UpStarCostMoney == null || starLv >= config.UpStarCostMoney.Length)
            {
                return 0;
            }
            return config.UpStarCostMoney[starLv];
        }

        /// <summary>
        /// [item id, count] to raise the soldier from starLv; the last entry serves higher stars.
        /// </summary>
        public int[] GetUpstarItemCost(SoldierConfig config, int starLv)
        {
            if (config == null || config.UpStarCostItem == null || config.UpStarCostItem.Length == 0)
            {
                return new int[] { 0, 0 };
            }
            return config.UpStarCostItem[System.Math.Min(starLv, config.UpStarCostItem.Length - 1)];
        }

        public int GetAwakenMoneyCost(SoldierConfig config)
        {
            return config == null ? 0 : config.AwakenCostMoney;
        }

        /// <summary>
        /// [item id, count] to awaken the soldier.
        /// </summary>
        public int[] GetAwakenItemCost(SoldierConfig config)
        {
            if (config == null || config.AwakenCostItem == null || config.AwakenCostItem.Length < 2)
            {
                return new int[] { 0, 0 };
            }
            return config.AwakenCostItem;
        }

        /// <summary>
        /// The hero's soldier can be raised: its red points are checked again.
        /// </summary>
        public void SetRedTips(long heroSid)
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Hero_Soldier, heroSid);
        }
    }
}
