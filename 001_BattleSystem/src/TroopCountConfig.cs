/*
 * Holds a troop-size range, per-slot minimum and maximum HP, and two sets of spawn points.
 * GetTroopHpList starts every slot at its minimum, then tops slots up in order toward their
 * maximum until the count is used.
 */
using System;
using HonorCore.Config;
using HonorCore.Mathlib;
using HonorCore;

namespace BattleSystem
{
/// <summary>
/// 部队数量配置
/// </summary>
[Serializable]
public class TroopCountConfig : Config
{

    public readonly long mincount;
    public readonly long maxcount;
    public readonly long[] minhp;
    public readonly long[] maxhp;
    public readonly float[][] myPoints;
    public readonly float[][] enemyPoints;

    /// <summary>
    /// 获得部队数量HP列表
    /// </summary>
    /// <param name="troopCount"></param>
    /// <param name="config"></param>
    /// <returns></returns>
    public static long[] GetTroopHpList(long troopCount, TroopCountConfig config)
    {
        // Returns null for a count outside mincount to maxcount, for HP arrays of different
        // lengths, or for a count above the sum of all maxima.
        if (troopCount > config.maxcount || troopCount < config.mincount)
        {
            return null;
        }

        if (config.maxhp.Length != config.minhp.Length)
        {
            HonorCore.Log.Error(
                $"TroopCountConfig , ID == {config.id} 最大血量和最小血量长度不一致，检查配置!");
            return null;
        }

        long[] arrays = new long[config.minhp.Length];
        long tempCout = 0;
        for (int j = 0; j < arrays.Length; j++)
        {
            arrays[j] = config.minhp[j];
            tempCout += config.minhp[j];
        }

        // If the minima already reach the count they are returned unchanged, even when their sum
        // exceeds it.
        if (tempCout >= troopCount)
        {
            return arrays;
        }

        // Example: minhp {10,10}, maxhp {30,30}, count 45; the sum starts at 20, slot 0 rises to
        // 30 (sum 40), slot 1 takes the remaining 5 to reach 15, giving {30,15}.
        for (int j = 0; j < arrays.Length; j++)
        {
            var remain = troopCount - tempCout;
            if (config.maxhp[j] - config.minhp[j] < remain)
            {
                arrays[j] = config.maxhp[j];
                tempCout += config.maxhp[j] - config.minhp[j];
            }
            else
            {
                arrays[j] += remain;
                return arrays;
            }
        }

        return null;
    }

    /// <summary>
    /// index selects a row, read as x then y, so each row needs at least two values.
    /// </summary>
    public Vector2d GetMyPos(int index)
    {
       return new Vector2d(myPoints[index][0], myPoints[index][1]);
    }

    public Vector2d GetEnemyPos(int index)
    {
        return new Vector2d(enemyPoints[index][0], enemyPoints[index][1]);
    }
}
}
