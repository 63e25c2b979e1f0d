/*
 * Describes a square ring of map cells around a center, bounded by min and max, and generates
 * coordinates from it. GetResAreaPoint merges the outlines at distances min and max-1 without
 * duplicates. When min is nonzero, ScreenPoint then cuts the result down to one side chosen by a
 * createRes direction. GetInResRang lists the ring's cells around (500,500), optionally limited to
 * half-planes. SetRange caches those lists for every row in a static array, which GetLvByXY
 * searches to turn a cell into a level, so SetRange must run first.
 */
using GameLib;
using HonorCore.Config;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 资源配置
    /// </summary>
    public class MapAreaResConfig : Config
    {
        /// <summary>
        /// Holds one cell list per row, built once by SetRange in the order GetEditorConfigDic
        /// returns rows; GetLvByXY depends on that index.
        /// </summary>
        private static List<int[]>[] listArray = null;
        public readonly int[] liangshi;
        public readonly int[] mutou;
        public readonly int[] shikuang;
        public readonly int[] tiekuang;
        public readonly int min;
        public readonly int max;
        public readonly string resColor;
        public readonly int[] iconUV;

        /// <summary>
        /// Example with min 2 and max 4 around (10,10): the outlines at distance 2 and 3 give 16
        /// and 24 distinct points, 40 in all, before the side filter.
        /// </summary>
        public List<Vector2> GetResAreaPoint(Vector2 center, createRes type)
        {
            List<Vector2> points = new List<Vector2>();
            ListAddNotExits(points,GetQuadAreaPoint(center,min));
            ListAddNotExits(points, GetQuadAreaPoint(center, max-1));
            // With min 0 only the max-1 outline is collected and no side filter runs, because
            // GetQuadAreaPoint returns nothing for length 0.
            if (min!=0)
            {
                points = ScreenPoint(points, type,center);
            }
            return points;
        }

        /// <summary>
        /// Works in two passes. The first keeps input points on the side named by type. The second
        /// appends extra points on the lines y = center.y + min or y = center.y - min directly,
        /// without a duplicate check. A type outside the four handled cases yields an empty list.
        /// </summary>
        public List<Vector2> ScreenPoint(List<Vector2> points,createRes type,Vector2 center)
        {
            List<Vector2> target = new List<Vector2>();
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 v = points[i];
                switch (type)
                {
                    // Up keeps y >= center.y + min and Down keeps y <= center.y - min. Left needs
                    // x <= center.x - min and Right x >= center.x + min, both with y strictly
                    // between the two horizontal lines, so they drop the rows that the second pass
                    // adds back.
                    case createRes.Up:
                        if (v.y < center.y+min) continue;
                        target.Add(v);
                        break;
                    case createRes.Left:
                        if (v.x <= center.x - min &&
                            v.y > center.y - min&&
                            v.y<center.y+min)
                            target.Add(v);
                        break;
                    case createRes.Right:
                        if (v.x >= center.x + min &&
                            v.y > center.y - min&&
                            v.y < center.y + min)
                            target.Add(v);
                        break;
                    case createRes.Down:
                        if (v.y > center.y - min)
                            continue;
                        target.Add(v);
                        break;
                }
            }
            switch (type)
            {
                case createRes.Up:
                    // Example for Up with min 2 and max 4 around (0,0): this adds (-4,2) and
                    // (-3,2), then (4,2) and (3,2).
                    for (int i = -max; i < -min; i++)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y + min);
                        target.Add(v);
                    }
                    for (int i = max; i > min; i--)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y + min);
                        target.Add(v);
                    }
                    break;
                // Left adds x offsets -max to -min-1 on both horizontal lines, Right adds offsets
                // min+1 to max on both, and Down mirrors Up on the lower line.
                case createRes.Left:
                    for (int i = -max; i < -min; i++)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y + min);
                        target.Add(v);
                    }
                    for (int i = -max; i < -min; i++)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y - min);
                        target.Add(v);
                    }                    
                    break;
                case createRes.Right:
                    for (int i = max; i > min; i--)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y + min);
                        target.Add(v);
                    }
                    for (int i = max; i > min; i--)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y - min);
                        target.Add(v);
                    }                    
                    break;
                case createRes.Down:
                    for (int i = -max; i < -min; i++)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y - min);
                        target.Add(v);
                    }
                    for (int i = max; i > min; i--)
                    {
                        Vector2 v = new Vector2(center.x + i, center.y - min);
                        target.Add(v);
                    }
                    break;
            }
            return target;
        }

        /// <summary>
        /// Returns the outline of the square with half-side len: top and bottom rows first, then
        /// right and left columns, each over offsets -len to len. The corners are added twice,
        /// giving 8·len+4 entries and 8·len distinct points. A len of 0 or less gives an empty
        /// list.
        /// </summary>
        public List<Vector2> GetQuadAreaPoint(Vector2 center,int len)
        {
            List<Vector2> result = new List<Vector2>();
            if (len == 0) return result;
            for (int i = -len; i <= len; i++)
            {
                Vector2 top = new Vector2(center.x + i, center.y + len);
                Vector2 bottom = new Vector2(center.x + i, center.y - len);
                result.Add(top);
                result.Add(bottom);
            }
            for (int i = -len; i <= len; i++)
            {
                Vector2 right = new Vector2(center.x + len, center.y + i);
                Vector2 left = new Vector2(center.x - len, center.y + i);
                result.Add(right);
                result.Add(left);
            }
            return result;
        }

        /// <summary>
        /// Appends each _target point not already in source, compared with Vector2.Equals. Because
        /// source grows during the loop, repeats inside _target are also dropped, which removes the
        /// corner duplicates from GetQuadAreaPoint.
        /// </summary>
        public void ListAddNotExits(List<Vector2> source, List<Vector2> _target)
        {
            for (int i = 0; i < _target.Count; i++)
            {
                if (!source.Exists(v => { return v.Equals(_target[i]); }))
                {
                    source.Add(_target[i]);
                }
            }
        }

        /// <summary>
        /// The config array is fetched on every call, but only the first call builds listArray.
        /// Later calls return at the null check and keep that first result.
        /// </summary>
        public static void SetRange()
        {
            MapAreaResConfig[] ConfigList = ConfigManager.Instance.GetEditorConfigDic<MapAreaResConfig>();
            if (listArray != null) return;
            listArray = new List<int[]>[ConfigList.Length];
            for (int i = 0; i < ConfigList.Length; i++)
            {
                listArray[i] = ConfigList[i].GetInResRang();
            }
        }

        /// <summary>
        /// Returns |i - 5| for the first row i whose ring contains the cell, so row 2 gives 3 and
        /// row 7 gives 2. A cell in no ring gives 5, the same value row 0 yields. x and y must use
        /// the +500 offset from GetInResRang.
        /// </summary>
        public static int GetLvByXY(int x, int y)
        {
            for (int i = 0; i < listArray.Length; i++)
            {
                if (listArray[i].Exists(p => p[0] == x && p[1] == y))
                {
                    return Math.Abs(i - 5);
                }
            }
            return 5;
        }

        /// <summary>
        /// index selects from the sid array returned by GetConfigSidDic and must lie within its
        /// bounds.
        /// </summary>
        public static int GetMax(int index)
        {
            long[] sids = ConfigManager.Instance.GetConfigSidDic<MapAreaResConfig>();
            MapAreaResConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaResConfig>(sids[index]);
            return config.max;
        }

        /// <summary>
        /// Lists ring cells shifted by 500, so the center maps to (500,500). Example: min 2 and max
        /// 4 cover offsets -3..3, which is 49 cells; removing the 9 with both offsets below 2
        /// leaves 40. With min 0 every cell of the square is kept, and with max 0 or less none are.
        /// </summary>
        public List<int[]> GetInResRang()
        {
            int _min = min;
            int _max = max;
            List<int[]> cells = new List<int[]>();
            for (int i = -_max + 1; i < _max; i++)
            {
                for (int j = -_max + 1; j < _max; j++)
                {
                    if (Mathf.Abs(i) >= _min || Mathf.Abs(j) >= _min)
                    {
                        cells.Add(new int[] { i + 500, j + 500 });
                    }
                }
            }
            return cells;
        }
        /// <summary>
        /// Same ring, but a cell is kept only where both directions agree: Up means j &gt;= 0, Down
        /// j &lt;= 0, Right i &gt;= 0 and Left i &lt;= 0, all inclusive. Up with Right keeps one
        /// quadrant, the same direction twice keeps a half, and opposite directions keep only the
        /// axis line.
        /// </summary>
        public List<int[]> GetInResRang(createRes big,createRes small)
        {
            int _min = min;
            int _max = max;
            List<int[]> cells = new List<int[]>();
            for (int i = -_max + 1; i < _max; i++)
            {
                for (int j = -_max + 1; j < _max; j++)
                {
                    if (Mathf.Abs(i) >= _min || Mathf.Abs(j) >= _min)
                    {
                        bool bigb = false;
                        bool smallb = false;
                        switch (big)
                        {
                            case createRes.Up:
                                if (j >= 0)
                                {
                                    bigb = true;
                                }
                                break;
                            case createRes.Down:
                                if (j <= 0)
                                {
                                    bigb = true;
                                }
                                break;
                            case createRes.Right:
                                if (i >= 0)
                                {
                                    bigb = true;
                                }
                                break;
                            case createRes.Left:
                                if (i<=0)
                                {
                                    bigb = true;
                                }
                                break;
                        }
                        switch (small)
                        {
                            case createRes.Up:
                                if (j >= 0)
                                {
                                    smallb = true;
                                }
                                break;
                            case createRes.Down:
                                if (j <= 0)
                                {
                                    smallb = true;
                                }
                                break;
                            case createRes.Right:
                                if (i >= 0)
                                {
                                    smallb = true;
                                }
                                break;
                            case createRes.Left:
                                if (i <= 0)
                                {
                                    smallb = true;
                                }
                                break;
                        }
                        if(smallb&&bigb)
                            cells.Add(new int[] { i + 500, j + 500 });
                    }
                }
            }
            return cells;
        }

        /// <summary>
        /// Distance from (x, y) to the line Ax + By + C = 0. For example, A 3, B 4, C 0 and point
        /// (3, 4) give 25 / 5 = 5. With A and B both 0, the double division yields Infinity or NaN
        /// instead of throwing.
        /// </summary>
        public double PointToLineDistance(int x, int y, double A, double B, double C)
        {
            double numerator = A * x + B * y + C;
            double denominator = Math.Sqrt(Math.Pow(A, 2) + Math.Pow(B, 2));
            return Math.Abs(numerator / denominator);
        }
    }
}
