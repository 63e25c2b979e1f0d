/*
 * Config row holding two reward tables as string pairs and turning either one into a list of
 * AwardData.
 */
using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    public class AwardConfig : Config
    {
        //{{10000, 1}, {11010, 1}}
        public readonly string[][] awards;
        public readonly string[][] FirstAwards;

        /// <summary>
        /// Reads each inner array as the sid at index 0 and the count at index 1, so {"10000","1"}
        /// gives sid 10000 and num 1. isFirst selects FirstAwards instead of awards and is copied
        /// onto every entry. An empty table gives an empty list.
        /// </summary>
        public List<AwardData> ParseAwardDataList( bool isFirst = false )
        {
            List<AwardData> awardDataList = new List<AwardData>();
            string[][] awardss = isFirst ? FirstAwards :awards;
            for ( int i = 0; i < awardss.Length; i++ )
            {
                AwardData awardData = new AwardData()
                {
                    sid = StringUtils.Str2Long( awardss[i][0] ),
                    num = StringUtils.Str2Int( awardss[i][1] ),
                    isFirst = isFirst
                };
                awardDataList.Add(awardData);
            }

            return awardDataList;
        }
    }
}
