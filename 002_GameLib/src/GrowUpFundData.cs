/*
 * Wraps one fund reward config together with its claimed flag and decides whether it can be
 * claimed from shared state. Type 0 rewards need the fund bought and the player level to reach
 * Condition. Type 1 rewards need ServerBuyCount to reach Condition.
 */
using System;

namespace GameLib
{
    public class GrowUpFundData : ICloneable
    {
        public GrowUpFundsConfig mGrowUpFundsConfig;

        public bool Got;

        public bool CanGetAward
        {
            get
            {
                // Got is not checked here, so callers test it separately. Any Type other than 0 or
                // 1 is never claimable.
                bool canGet = false;
                if (mGrowUpFundsConfig.Type.Equals(0)
                    && GrowUpFundsModel.Instance.Bought == false)
                {
                    return canGet;
                }
                if (mGrowUpFundsConfig.Type.Equals(0))//等级
                {
                    if (PlayerModel.Inst.Lv >= mGrowUpFundsConfig.Condition)
                    {
                        canGet = true;
                    }
                }
                else if (mGrowUpFundsConfig.Type.Equals(1))
                {
                    if (GrowUpFundsModel.Instance.ServerBuyCount >= mGrowUpFundsConfig.Condition)
                    {
                        canGet = true;
                    }
                }
                return canGet;
            }
        }

        public object Clone()
        {
            // MemberwiseClone gives the copy the same config object as the original.
            return this.MemberwiseClone();
        }
    }
}
