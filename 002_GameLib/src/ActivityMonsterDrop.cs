/*
 * Builds a monster drop list from the info payload's groups, each of which holds a type and its
 * drops. Each entry is numbered from 1 within its own group, so numbers restart with every group.
 * Type is left holding the last group's value.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ActivityMonsterDrop : ActivityDataBase
    {
        private int Type;
        public List<ActivityDropData> ActivityDropDataList = new List<ActivityDropData>();

        public ActivityMonsterDrop()
        {
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);
            // Cleared first so that reloading the info does not duplicate entries.
            ActivityDropDataList.Clear();

            var xArray = erlArray.Value[0] as ErlArray;
            var info = xArray.Value[1] as ErlArray;

            int dropCount = 0;
            dropCount = info.Value.Length;
            for (int i = 0; i < dropCount; i++)
            {
                var array = info.Value[i] as ErlArray;
                Type= StringUtils.Str2Int(array.Value[0].GetValueString());
                var dropArray = array.Value[1] as ErlArray;

                for (int j = 0; j < dropArray.Value.Length; j++)
                {
                    ActivityDropDataList.Add(new ActivityDropData(j+1, Type, dropArray.Value[j] as ErlArray));
                }
            }
        }

        public override void InitActivityUserInfo(ErlArray erlArray)
        {
            base.InitActivityUserInfo(erlArray);
        }
    }
}
