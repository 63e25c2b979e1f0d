/*
 * Models a daily sign-in calendar laid out in loops of 28 days. ParseData reads the total sign-in
 * day count and today's signed flag from a server array, finds today's slot, and builds one
 * SignInData for each day of either the first loop (config ids 1–28) or the second (29–56). It
 * marks earlier days as signed, and today as well when already signed, and remembers today's
 * entry. TodaySigned, CanKeepOn and CheckSignIn derive from SignedFlag, today's config and the
 * player's VIP level. The singleton registers day-change and VIP-change handlers when first
 * created, and Dispose removes them.
 */
namespace GameLib
{
    using HonorCore.Config;
    using HonorCore.Enent;
    using HonorCore.Net;
    using HonorCore.Net.Erl;
    using HonorFore.App;
    using System.Collections.Generic;

    /// <summary>
    /// One calendar day; Clone is a shallow MemberwiseClone, so a copy shares the same config and
    /// ItemData references.
    /// </summary>
    public class SignInData : System.ICloneable
    {
        public      SignInConfig mSignInConfig;
        public      ItemData     Data;
        public      bool         Signed;
        /// <summary>
        /// VIP等级已可以连续签到
        /// </summary>
        public      bool         CanKeepOn;
        /// <summary>
        /// True when the player's VIP level is at least the day's configured VipLevel.
        /// </summary>
        public      bool         Double;

        public object Clone()
        {
            return this.MemberwiseClone();
        }




    }

    public class SignInModel : ModelBase
    {
        private static SignInModel m_Instance;
        /// <summary>
        /// Filled by ParseData and emptied by Dispose.
        /// </summary>
        public List<SignInData>    SignInDataList = new List<SignInData>();


        /// <summary>
        /// Today's entry, chosen in ParseData as the day whose config id equals Index.
        /// </summary>
        public SignInData TodaySignInData;

        /// <summary>
        /// TodaySigned treats any value of 1 or more as signed, while CanKeepOn requires exactly 1.
        /// </summary>
        public int        SignedFlag;
        private int       m_signInDay = 0;
        public int Index;

        private const int LoopCount = 28;



        /// <summary>
        /// Lazily created; after Dispose clears m_Instance, the next access builds a new model and
        /// registers its handlers again.
        /// </summary>
        public static SignInModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new SignInModel();
                    m_Instance.Regist();
                }
                return m_Instance;
            }
        }
        public void ParseData(ErlArray erlArray)
        {
            // The first element is the total count of sign-in days, the second today's signed
            // flag.
            m_signInDay = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
            SignedFlag  = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
            Index       = (m_signInDay % LoopCount); // 当前 是第几次签到
            // A multiple of 28 maps to the last slot, not slot 0: day 28 gives 28 % 28 = 0, so
            // Index becomes 28.
            if (Index == 0)
            {
                Index = LoopCount;
            }
            // Once past day 28 the second loop is used for good: day 30 gives 2, plus 28 is Index
            // 30 with days 29–56; day 56 gives 28 + 28 = 56.
            Index = m_firstLoop ? Index : Index + LoopCount;
            int dayIndex = m_firstLoop ? 1 : (LoopCount + 1);
            int lastDayIndex = m_firstLoop ? LoopCount : (LoopCount * 2);
            for (; dayIndex <= lastDayIndex; dayIndex++)
            {
                SignInData data = new SignInData();

                // Each dayIndex in the range needs a SignInConfig, and only the first propId and
                // Count entries become the shown item.
                SignInConfig signInConfig = ConfigManager.Instance.GetConfigFromDic<SignInConfig>(dayIndex);
                data.mSignInConfig = signInConfig;
                data.Double        = PlayerModel.Inst.VipLv >= signInConfig.VipLevel;
                data.Data          = ItemData.GetNewItemData(signInConfig.propId[0], "", signInConfig.Count[0]);
                // Days before today are signed; today counts as signed only if the signed flag is
                // set.
                if (dayIndex < Index || (dayIndex == Index && TodaySigned))
                {
                    data.Signed = true;
                }
                else
                {
                    data.Signed = false;
                }
                // Compares today's slot in the loop with the config id.
                if(Index == data.mSignInConfig.id)
                {
                    TodaySignInData = data;
                }
                SignInDataList.Add(data);
            }
        }

        /// <summary>
        /// The setter raises SignIn_Update on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool TodaySigned
        {
            get
            {
                return (SignedFlag >= 1);
            }
            set
            {
                SignedFlag = value ? 1 : 0;
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SignIn_Update);
            }
        }

        /// <summary>
        /// True when today is still unsigned, or when an extra sign-in for today is allowed.
        /// </summary>
        public bool CheckSignIn()
        {
            bool result = false;
            result = !TodaySigned || CanKeepOn;
            return result;
        }

        /// <summary>
        /// The extra sign-in needs today's entry, a config Times above 1, exactly one sign-in done
        /// today, and enough VIP level.
        /// </summary>
        public bool CanKeepOn
        {
            get { return TodaySignInData != null && TodaySignInData.mSignInConfig.Times > 1 && 1 == SignedFlag && PlayerModel.Inst.VipLv >= TodaySignInData.mSignInConfig.VipLevel; }
        }

        /// <summary>
        /// True while the total sign-in count is 28 or less, which selects config ids 1–28 in
        /// ParseData.
        /// </summary>
        private bool m_firstLoop
        {
            get
            {
                return m_signInDay <= LoopCount;
            }
        }

        public int SignInDay
        {
            get
            {
                return m_signInDay;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            SignInDataList.Clear();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnAcrossDay);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.VipLVChange, VipLVChange);
            m_Instance = null;
        }

        private void Regist()
        {
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, OnAcrossDay);
            AppMain.Instance.GlobalEvent.AddEvent(eName.VipLVChange, VipLVChange);
        }

        /// <summary>
        /// The update events are raised only inside the callback passed to GetSignInInfo, not
        /// straight after the request.
        /// </summary>
        private void OnAcrossDay(params object[] args)
        {
            GameNetBase.getNet<ActivityNet>().GetSignInInfo(()=>
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SignInDataUpdate);
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SignIn_Update);
            });
        }

        //Vip等级改变  刷新 签到 双倍
        private void VipLVChange(params object[] args)
        {
            // Events fire only when the new VIP level leaves an extra sign-in available.
            if (CanKeepOn)
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SignInDataUpdate);
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SignIn_Update);
            }
        }

    }

}
