/*
 * Loads a time-limited gift activity. The info payload yields a role path, a delay value and an
 * item list; the item list goes to LimitTimeGiftModel together with the activity start time. The
 * second element of the user info is passed to the same model as purchase data.
 */
namespace GameLib
{
    public class ActivityData_TimeLimitGift : ActivityDataBase
    {
        public string m_strRolePath;
        public int    m_nDelayTime;

        public override void InitActivityInfo(HonorCore.Net.Erl.ErlArray _erlArray)
        {
            base.InitActivityInfo(_erlArray);

            HonorCore.Net.Erl.ErlArray massged = _erlArray.Value[0] as HonorCore.Net.Erl.ErlArray;
            HonorCore.Net.Erl.ErlArray arry = massged.Value[1] as HonorCore.Net.Erl.ErlArray;

            // The fields are read in this fixed order as the index advances.
            int _index = 0;
            m_strRolePath = arry.Value[_index++].GetValueString();
            m_nDelayTime = StringUtils.Str2Int(arry.Value[_index++].GetValueString());
            HonorCore.Net.Erl.ErlArray itemsArray = arry.Value[_index++] as HonorCore.Net.Erl.ErlArray;

            LimitTimeGiftModel.Instance.InitActivtyData(itemsArray, startTime);
        }

        public override void InitActivityUserInfo(HonorCore.Net.Erl.ErlArray _erlArray)
        {
            base.InitActivityUserInfo(_erlArray);

            HonorCore.Net.Erl.ErlArray erlArray = _erlArray.Value[1] as HonorCore.Net.Erl.ErlArray;
            LimitTimeGiftModel.Instance.InitActivtyBuyTime(erlArray);
        }
    }
}
