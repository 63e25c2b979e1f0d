/*
 * Wraps one resource skin config and tracks whether the player has unlocked it. The unlock rule
 * lives in the config's unclock array: index 0 is a type code, and for codes 1 and 4, indexes 1
 * and 2 give the cost item id and its count. Unlock status comes either from the server through
 * SetClockTagForServer or from the level checks in IsUnClock, and both write the same cached flag.
 */
using HonorCore.Config;

namespace GameLib
{
    public class ResSkinData
    {
        public readonly long Sid;
        private ResSkinConfig config;
        public ResSkinConfig Config
        {
            get
            {
                if(config == null)
                    config = ConfigManager.Instance.GetConfigFromDic<ResSkinConfig>(Sid);
                return config;
            }
        }

        /// <summary>
        /// Null unless the unlock code is 1 or 4, so callers check it for null before spending it.
        /// </summary>
        public readonly ItemData unClockCostData;
        /// <summary>
        /// Once this flag is true, IsUnClock returns it without checking the rule again.
        /// </summary>
        private bool clockTag = false;
        public ResSkinType SkinType
        {
            get
            {
                return (ResSkinType)Config.type;
            }
        }

        public ResSkinData(ResSkinConfig _config)
        {
            Sid = _config.id;
            config = _config;
            if (Config.unclock[0] == 1 || Config.unclock[0] == 4)
            {
                unClockCostData = ItemData.GetNewItemData(Config.unclock[1], null, (int)Config.unclock[2]);
            }
        }

        /// <summary>
        /// 解锁标志
        /// </summary>
        public void SetClockTagForServer(bool _value)
        {
            clockTag = _value;
        }

        public bool IsUnClock()
        {
            // Level rules are checked again on each call until they are met, and a met rule is
            // then kept. For example, a VipLv rule of 5 with VIP level 6 stores true. Prop and
            // Cost rules leave the flag unchanged here, so only the server can set them.
            if (!clockTag)
            {
                ResSkinUnclockType type = (ResSkinUnclockType)Config.unclock[0];
                long value = 0;
                switch (type)
                {
                    case ResSkinUnclockType.VipLv:
                        value = Config.unclock[1];
                        clockTag = PlayerModel.Inst.VipLv >= value;
                        break;
                    case ResSkinUnclockType.UserLv:
                        value = Config.unclock[1];
                        clockTag = PlayerModel.Inst.Lv >= value;
                        break;
                    case ResSkinUnclockType.Default:
                        clockTag = true;
                        break;
                }
            }
            return clockTag;
        }

        public bool CanUnClock(bool _needNotice = false)
        {
            // An already unlocked skin shows a notice and returns false even when _needNotice is
            // false, because _needNotice is passed only to the bag check.
            if (IsUnClock())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ResSkinModel_1"), 0.5f);
                return false;
            }
            switch ((ResSkinUnclockType)Config.unclock[0])
            {
                case ResSkinUnclockType.Prop:
                case ResSkinUnclockType.Cost:
                    return BagManager.Inst.CheckItemCountEoungh(unClockCostData, _needNotice);
            }
            return false;
        }

        public bool IsDefaultSkin
        {
            get
            {
                return Config.IsDefaultSkin;
            }
        }
    }
}
