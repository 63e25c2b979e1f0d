/*
 * Holds one queue entry: its type, ID and end time, parsed in that order from a three-element
 * Erlang array. It also gives the time left until the end.
 */
using GameLib;
using HonorCore.Net.Erl;
using HonorCore.Time;

namespace GameLib
{
public class TempQueueInfo
{

    public QueueTypeEnum QueueType;

    public int QueueID;

    public long EndTime;


    public TempQueueInfo()
	{
       
	}

    public TempQueueInfo(ErlArray arr)
    {
        int index = 0;
        // The three values are read as strings, in a fixed order, and converted to numbers.
        QueueType = (QueueTypeEnum)StringUtils.Str2Int(arr.Value[index++].GetValueString());

        QueueID = StringUtils.Str2Int(arr.Value[index++].GetValueString());

        EndTime = StringUtils.Str2Long(arr.Value[index++].GetValueString());     
    }

    public long Countdown
    {
        // The result is EndTime minus the current unix time. For example, EndTime 1000 and now 940
        // give 60; after the end time the value is negative.
        get{return EndTime - TimeKit.GetNowUnixTime();}
    }
}
}
