/*
 * Turns serialized float rows into Vector2d positions for placing teams, walls, "loong" points and
 * camera centers in a battle. Most rows are read as element 0 for x and element 1 for y.
 * wallTtroopPoints rows are read differently: elements 0 and 2 give the plane position and element
 * 1 gives a height. A battle index of 0, 1 or 2 selects StartPoints, BattlePoints1 or
 * BattlePoints2, and any other index throws IndexOutOfRangeException. The center helpers fit a
 * bounding box around at most the first 16 rows of an array and return the box's center, so rows
 * past 16 never move it.
 */
using HonorCore.Config;
using HonorCore.Mathlib;
using System;
namespace BattleSystem
{
    [Serializable]
    public class BattlePointsConfig : Config
    {
        public readonly float[][] StartPoints;
        public readonly float[][] BattlePoints1;
        public readonly float[][] BattlePoints2;
        public readonly float[][] wallTtroopPoints;
        public readonly float[][] CameraPoints;
        public readonly float[] myLoongPoints;
        public readonly float[] enemyLoongPoint;

        public Vector2d GetTeamPoint(int battleIndex, int posIndex)
        {
            switch (battleIndex)
            {
                case 0:
                    return new Vector2d((double) StartPoints[posIndex][0], (double) StartPoints[posIndex][1]);
                case 1:
                    return new Vector2d((double) BattlePoints1[posIndex][0], (double) BattlePoints1[posIndex][1]);
                case 2:
                    // Only this case clamps the index, and only from above. With 5 rows a posIndex
                    // of 7 reads row 4. A negative index, or an empty BattlePoints2 (which clamps
                    // to -1), still throws.
                    posIndex = Math.Min(posIndex, BattlePoints2.Length - 1);
                    return new Vector2d((double) BattlePoints2[posIndex][0], (double) BattlePoints2[posIndex][1]);
                default:
                    throw new IndexOutOfRangeException("GetTeamPoint, The battle points do not exist!");
            }
        }

        public Vector2d GetWarOfAttackPoint(int posIndex)
        {
            // Unlike GetTeamPoint case 2, this does not clamp, so an index past the end throws.
            return new Vector2d((double) BattlePoints2[posIndex][0], (double) BattlePoints2[posIndex][1]);
        }

        /// <summary>
        /// Camp 0 reads myLoongPoints and camp 1 reads enemyLoongPoint; each is a single x,y pair
        /// rather than a table of rows.
        /// </summary>
        public Vector2d GetLoongPoint(int camp)
        {
            switch (camp)
            {
                case 0:
                    return new Vector2d((double) myLoongPoints[0], (double) myLoongPoints[1]);
                case 1:
                    return new Vector2d((double) enemyLoongPoint[0], (double) enemyLoongPoint[1]);
                default:
                    throw new IndexOutOfRangeException("GetLoongPoint, The battle points do not exist!");
            }
        }

        
        public Vector2d GetWallTroopPosition(int index)
        {
            // Skips element 1 of the row, which GetTroopPosHeigh returns separately.
            return new Vector2d((double)wallTtroopPoints[index][0], (double)wallTtroopPoints[index][2]);
        }

        public float GetTroopPosHeigh(int index)
        {
            return wallTtroopPoints[index][1];
        }

        /// <summary>
        /// Fits one box around both StartPoints and BattlePoints1, up to 16 rows each, and leaves
        /// BattlePoints2 out. If StartPoints x spans 0–10 and BattlePoints1 x spans 20–30, the
        /// center x is 15.
        /// </summary>
        public Vector2d GetBattleCenter()
        {
            // The box is reset before any point is added, and each AddPoint call grows it.
            var result = new AABB2d().Reset();
            var max = Math.Min(StartPoints.Length, 16);
            for (int i = 0; i < max; i++)
            {
                result.AddPoint(new Vector2d((double) StartPoints[i][0], (double) StartPoints[i][1]));
            }

            max = Math.Min(BattlePoints1.Length, 16);
            for (int i = 0; i < max; i++)
            {
                result.AddPoint(new Vector2d((double) BattlePoints1[i][0], (double) BattlePoints1[i][1]));
            }

            return result.Center;
        }

        public Vector2d GetPointCenter(int battleIndex)
        {
            switch (battleIndex)
            {
                case 0:
                    return _GetCenter(StartPoints);
                case 1:
                    return _GetCenter(BattlePoints1);
                case 2:
                    return _GetCenter(BattlePoints2);
                default:
                    throw new IndexOutOfRangeException("GetPointCenter, The battle points do not exist!");
            }
        }

        private Vector2d _GetCenter(float[][] points)
        {
            var result = new AABB2d().Reset();
            var max = Math.Min(points.Length, 16);
            for (int i = 0; i < max; i++)
            {
                result.AddPoint(new Vector2d((double) points[i][0], (double) points[i][1]));
            }

            return result.Center;
        }

        /// <summary>
        /// Averages the second component of rows 4 and 8 of the chosen array, so that array needs
        /// at least 9 rows. For example, values 2.0 and 4.0 give 3.0.
        /// </summary>
        public float Get2and3Center_z(int battleindex)
        {
            switch (battleindex)
            {
                case 0:
                    return (StartPoints[4][1] + StartPoints[8][1]) / 2;
                case 1:
                    return (BattlePoints1[4][1] + BattlePoints1[8][1]) / 2;
                case 2:
                    return (BattlePoints2[4][1] + BattlePoints2[8][1]) / 2;
                default:
                    throw new IndexOutOfRangeException("Get2and3Center_z, The battle points do not exist!");
            }
        }
    }
}
