/*
 * Reads a buff activity's type and value from the info payload. The type also becomes the script
 * child name, and the raw value is scaled down by 10000.
 */
using System;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ActivityDataBuff : ActivityDataBase
    {
        public String Type;
        public float Value;

        public ActivityDataBuff()
        {
        }

        public override void InitActivityInfo(ErlArray erlArray)
        {
            base.InitActivityInfo(erlArray);

            var xArray = erlArray.Value[0] as ErlArray;
            var info = xArray.Value[1] as ErlArray;

            Type = info.Value[0].GetValueString();
            // A raw "2500" becomes 2500 * 0.0001 = 0.25.
            this.Value = StringUtils.Str2Float(info.Value[1].GetValueString()) * 0.0001f;
            this.scriptChildName = Type;
        }
    }
}
