/*
 * Loads exchange entries from the info payload, then applies the counts from user info by matching
 * each sid against the loaded list. User info must come after an info load, and every sid it
 * carries must match an entry, because the result of Find is used directly.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ActivityExchange : ActivityDataBase
    {
        public List<ActivityExchangeData> ActivityExchangeDataList = new List<ActivityExchangeData>();

        public ActivityExchange()
        {
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
            // Cleared so that a reload replaces the entries.
            ActivityExchangeDataList.Clear();

            var xArray = erlArray.Value[0] as ErlArray;
            var info = xArray.Value[1] as ErlArray;

            int dropCount = 0;
            dropCount = info.Value.Length;
            for (int i = 0; i < dropCount; i++)
            {
                var array = info.Value[i] as ErlArray;
                ActivityExchangeDataList.Add(new ActivityExchangeData(array));
            }
        }

        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
            var info = erlArray.Value[1] as ErlArray;

            for (int i = 0; i < info.Value.Length;i++)
            {
                var _info = info.Value[i] as ErlArray;
                // The sid is parsed inside the predicate, once for each entry examined.
                ActivityExchangeData activity = ActivityExchangeDataList.Find(v => v.Sid == StringUtils.Str2Int(_info.Value[0].GetValueString()));
                activity.CurrentCount = StringUtils.Str2Int(_info.Value[1].GetValueString());
            }
        }
    }
}
