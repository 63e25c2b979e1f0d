/*
 * Two values, startTime 0 and endTime 1; default(selectTimeType) is startTime.
 */
using UnityEngine;

namespace GameLib
{
    public enum selectTimeType
    {
        startTime,
        endTime
    }
}
