/*
 * Geometry and interpolation helpers: frame-step spring smoothing, distances, direction bucketing,
 * segment crossing and point-in-shape tests, and line, polygon, quadrilateral and diamond shapes
 * that clip a segment to their boundary. Every shape's PointIntersect follows one path. It returns
 * the start point if that point is already inside. Otherwise it collects edge crossings through
 * MathUtils.IsMeet and Getcrosspoint and returns the one nearer the start, or the end point when
 * there are none. Polygon and Quadrangle read their corners from a Transform's children when
 * constructed, so child order decides the edge order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib{
    public class MathUtils
    {
        /// <summary>
        /// Moves from toward to by repeating a lerp in 1 ms steps, each closing strength * 0.001 of
        /// the remaining gap, so two 8 ms calls give the same result as one 16 ms call. Example:
        /// strength 10 and deltaTime 0.016 give 16 steps of t = 0.01, leaving 0.99^16 ≈ 0.85 of the
        /// gap.
        /// </summary>
        public static float SpringLerp(float from, float to, float strength, float deltaTime)
        {
            // Capping at one second bounds the loop to at most 1000 iterations after a long stall.
            if (deltaTime > 1f)
                deltaTime = 1f;
            
            // A zero or negative deltaTime rounds to zero or fewer steps, so from is returned
            // unchanged.
            int ms = Mathf.RoundToInt(deltaTime * 1000f);
            // deltaTime is reused as the per-step lerp factor; Mathf.Lerp clamps it to 0..1, so a
            // strength of 1000 or more reaches the target in the first step.
            deltaTime = 0.001f * strength;

            for (int i = 0; i < ms; i++)
            {
                from = Mathf.Lerp(from, to, deltaTime);
            }
            return from;
        }

        /**
         * 弹性阻尼！
         */
        public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
        {
            if (deltaTime > 1f)
                deltaTime = 1f;

            // Closed form of decaying velocity by this factor once per millisecond. Velocity is
            // scaled in place by factor^ms, and the returned movement is the integral of
            // velocity·factor^t over those ms, (factor^ms − 1) / ln(factor), times 0.06. Example:
            // strength 10, deltaTime 0.016 gives factor 0.99, total ≈ 0.851, integral ≈ 14.8, so
            // velocity falls to about 0.85 of itself and the move is about 0.89 × velocity.
            // Strength 0 makes the log zero, and strength 1000 or more makes the factor
            // non-positive, so the formula is meant for strengths between those.
            float dampeningFactor = 1f - strength * 0.001f;
            int ms = Mathf.RoundToInt(deltaTime * 1000f);
            float totalDampening = Mathf.Pow(dampeningFactor, ms);
            Vector3 movement = velocity * ((totalDampening - 1f) / Mathf.Log(dampeningFactor));
            // Movement is computed from the velocity before decay, so this in-place update must
            // come after it.
            velocity = velocity * totalDampening;
            return movement * 0.06f;
        }
        /// <summary>
        /// Same computation as the Vector3 overload for 2D velocities: the ref velocity is decayed
        /// in place and the scaled integral is returned.
        /// </summary>
        public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
        {
            if (deltaTime > 1f)
                deltaTime = 1f;

            float dampeningFactor = 1f - strength * 0.001f;
            int ms = Mathf.RoundToInt(deltaTime * 1000f);
            float totalDampening = Mathf.Pow(dampeningFactor, ms);
            Vector2 movement = velocity * ((totalDampening - 1f) / Mathf.Log(dampeningFactor));
            velocity = velocity * totalDampening;
            return movement * 0.06f;
        }

        /// <summary>
        /// Euclidean distance between the two points, the same value as Vector2.Distance(v1, v2).
        /// </summary>
        public static float GetDistance(Vector2 v1, Vector2 v2)
        {
            return Mathf.Sqrt(Mathf.Pow(v1.x - v2.x, 2) + Mathf.Pow(v1.y - v2.y, 2));
        }

        /// <summary>
        /// Parameters come as both x values, then both y values, not as (x1, y1, x2, y2) pairs;
        /// GetDistance(0, 3, 0, 4) is 5.
        /// </summary>
        public static float GetDistance(float x1, float x2, float y1, float y2)
        {
            return Mathf.Sqrt(Mathf.Pow(x1 - x2, 2) + Mathf.Pow(y1 - y2, 2));
        }

        /// <summary>
        /// Buckets a direction into regionNum sectors around the circle and returns the bucket,
        /// cast to MapLineDirection, with the measured angle. The angle is taken from +x, and
        /// vectors with positive y get 360 minus their unsigned angle, so it grows clockwise in a
        /// y-up frame. Example: (0, 1) yields 270, and with the default 16 sectors of 22.5° that is
        /// 270 / 22.5 = 12, stored as 13.
        /// </summary>
        public static MapLineData GetMapArmyDirectionRow(Vector2 vector, int regionNum = 16)
        {
            MapLineData lineData = new MapLineData();

            vector = vector.normalized; //向量单位化

            float regionSize = 360f / regionNum; //每个区域中间得夹角

            float angle = Vector2.Angle(Vector2.right, vector); //得到与右边得夹角
            if (vector.y > 0)
            {
                angle = 360 - angle;
            }

            // Rounding centres each sector on a multiple of regionSize, so angles within half a
            // sector of 360 round to regionNum: 359 / 22.5 ≈ 15.96 → 16. After the +1 shift, both
            // that case and angle 0 (region 1) describe +x.
            int curRegion = Mathf.RoundToInt(angle / regionSize);
            lineData.Angle = angle;

            // The +1 shift makes results run from 1 to regionNum + 1, the largest value rounding
            // can produce, so the clamp only bounds that range.
            curRegion = Mathf.Clamp(curRegion + 1, 0, regionNum + 1);

            lineData.direction = (MapLineDirection) curRegion;

            return lineData;
        }

        /// <summary>
        /// Remainder of all by modelNum, except that a positive exact multiple reports a full
        /// modelNum instead of 0: (10, 5) → 5, (7, 5) → 2, (0, 5) → 0. A negative all keeps C#'s
        /// sign-following remainder, and a modelNum of 0 throws DivideByZeroException.
        /// </summary>
        public static int ModifyCount(int all, int modelNum)
        {
            int modify = all % modelNum; //非整换算

            if (all > 0 && modify.Equals(0))
            {
                modify = modelNum;
            }

            return modify;
        }


        /// <summary>
        /// Perpendicular distance from point to the infinite line through linePoint1 and
        /// linePoint2, by Pythagoras. It takes the squared length of point − linePoint1 minus the
        /// squared length of that vector's projection onto the line direction.
        /// </summary>
        public static float DisPoint2Line(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
        {
            Vector3 point2Point1 = point - linePoint1;
            Vector3 point2Point2 = linePoint2 - linePoint1;
            Vector3 linePoint1Point = Vector3.Project(point2Point1, point2Point2);
            return Mathf.Sqrt((Mathf.Pow(Vector3.Magnitude(point2Point1), 2)) - Mathf.Pow(Vector3.Magnitude(linePoint1Point), 2));
        }

        /// <summary>
        /// Distance from point to the segment. The end tests use a dot product (named cross) of the
        /// segment and point − linePoint1 over x and y only, while the returned distances use all
        /// three components. Example for segment (0,0)–(2,0): point (3,1) gives dot 6 ≥ length² 4,
        /// so the answer is its distance to (2,0), √2; point (1,1) gives dot 2, so the
        /// perpendicular distance 1.
        /// </summary>
        public static double PointToSegDist(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
        {
            double cross = (linePoint2.x - linePoint1.x) * (point.x - linePoint1.x) + (linePoint2.y - linePoint1.y) * (point.y - linePoint1.y);
            // A non-positive dot means the projection falls at or before linePoint1.
            if (cross <= 0)
            {
                return Vector3.Magnitude(point - linePoint1);
            }

            double lengthSq = (linePoint2.x - linePoint1.x) * (linePoint2.x - linePoint1.x) + (linePoint2.y - linePoint1.y) * (linePoint2.y - linePoint1.y);
            // A dot of at least the squared length puts the projection at or beyond linePoint2.
            if (cross >= lengthSq)
            {
                return Vector3.Magnitude(point - linePoint2);
            }

            return DisPoint2Line(point, linePoint1, linePoint2);
        }


        /**
        *decimal是密封类，后面无法进行扩展
        *decimal表示128位数据类型
        *运算过程中有四舍五入过程
        *double是基元类型，采用二进制表示
        *double表示64位数据类型
        *结论：
        *decimal精度比double高
        *decimal运算精度高==》牺牲时间运行效率来达到高精度
        *decimal运算效率比double更低
        * */

        /// <summary>
        /// 两个double类型的数进行相加
        /// </summary>
        public static double DoubleAdd(double x, double y)
        {
            // Each operand goes through decimal, whose double constructor keeps at most 15
            // significant digits, so binary noise is rounded off first: 0.1 + 0.2 returns 0.3
            // rather than 0.30000000000000004. NaN, infinities or magnitudes beyond decimal's
            // range throw OverflowException here.
            decimal d1 = new decimal(x);
            decimal d2 = new decimal(y);
            decimal newD = decimal.Add(d1, d2);
            return decimal.ToDouble(newD);
        }

        /// <summary>
        /// 两个double类型的数进行减法
        /// </summary>
        public static double DoubleSub(double x, double y)
        {
            // Same decimal round trip as DoubleAdd, so 0.3 − 0.1 returns 0.2 rather than
            // 0.19999999999999998.
            decimal d1 = new decimal(x);
            decimal d2 = new decimal(y);
            decimal newD = decimal.Subtract(d1, d2);
            return decimal.ToDouble(newD);
        }

        /// <summary>
        /// 两个double类型的数进行乘法
        /// </summary>
        public static double DoubleMul(double x, double y)
        {
            decimal d1 = new decimal(x);
            decimal d2 = new decimal(y);
            // Same round trip; decimal.Multiply throws OverflowException when the product exceeds
            // decimal's range.
            decimal newD = decimal.Multiply(d1, d2);
            return decimal.ToDouble(newD);
        }

        /// <summary>
        /// 两个double类型的数进行除法
        /// </summary>
        public static double DoubleDiv(double x, double y)
        {
            decimal d1 = new decimal(x);
            decimal d2 = new decimal(y);
            // Same round trip; a y of 0 makes decimal.Divide throw DivideByZeroException instead
            // of yielding infinity.
            decimal newD = decimal.Divide(d1, d2);
            return decimal.ToDouble(newD);
        }

        /// <summary>
        /// 绕Z轴逆时针旋转90
        /// </summary>
        /// <param name="uv"></param>
        /// <returns></returns>
        public static Vector2 RotateUVToLeft90(Vector2 uv)
        {
            // Counter-clockwise quarter turn: (1, 0) → (0, 1) and (0, 1) → (−1, 0).
            return new Vector2(-uv.y, uv.x);
        }

        #region//相交

        public static bool Sgn(float x)
        {
            // True when x is non-negative within a 1e-4 tolerance; IsMeet uses it to accept
            // products of two cross values that are zero or positive. The tolerance is absolute,
            // not scaled to coordinate size.
            if (x < -1e-4) return false;
            return true;
        }

        /// <summary>
        /// 向量叉乘
        /// </summary>
        public static float Cross(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            // Z component of (p2 − p1) × (p4 − p3), positive when the second direction turns
            // counter-clockwise from the first.
            return (p2.x - p1.x) * (p4.y - p3.y) - (p2.y - p1.y) * (p4.x - p3.x);
        }

        /// <summary>
        /// 向量叉乘
        /// </summary>
        public static float Cross(Vector2 p1, Vector2 p2)
        {
            return p1.x * p2.y - p1.y * p2.x;
        }

        /// <summary>
        /// 几何意义：以为AB,AC边的向量的叉乘绝对值就等于由X,Y两点并行四边形的面积;S三角形ABC=COR下(AB AC) 左式含正负
        /// </summary>
        public static float Area(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            // Twice the signed triangle area: p1 (0,0), p2 (1,0), p3 (0,1) give 1, positive when
            // the points run counter-clockwise.
            return Cross(p1, p2, p1, p3);
        }

        /// <summary>
        /// S三角形ABC=COR下(AB AC) 这个是不含正负的面积值
        /// </summary>
        public static float FArea(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            return Mathf.Abs(Area(p1, p2, p3));
        }

        /// <summary>
        /// 判断线段X1 Y1与X2 Y2是否相交 首先要满足一个快速排斥实验,用以G2为线段的最大最小范围取交集
        /// 最大值大于等于最小值，在快速实验通过的情况下，看线1相对线2是否在不同的向量方向上
        /// </summary>
        public static bool IsMeet(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            // The first two lines test whether the bounding boxes overlap on x and y. The last
            // line runs straddle tests: the first product is non-negative when p1 and p2 lie on
            // opposite sides of line p3–p4 or on it, and the second checks p3 and p4 against line
            // p1–p2. Touching at an endpoint therefore counts as meeting.
            return Mathf.Max(Mathf.Min(p1.x, p2.x), Mathf.Min(p3.x, p4.x)) <= Mathf.Min(Mathf.Max(p1.x, p2.x), Mathf.Max(p3.x, p4.x)) &&
                Mathf.Max(Mathf.Min(p1.y, p2.y), Mathf.Min(p3.y, p4.y)) <= Mathf.Min(Mathf.Max(p1.y, p2.y), Mathf.Max(p3.y, p4.y)) &&
                Sgn(Cross(p3, p2, p3, p4) * Cross(p3, p4, p3, p1)) && Sgn(Cross(p1, p4, p1, p2) * Cross(p1, p2, p1, p3));
        }

        /// <summary>
        /// p1和p2所在线
        /// </summary>
        public static Vector2 MeetInter(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            // d is the ratio of p3's and p4's distances from line p1–p2, so (p3 + d·p4) / (1 + d)
            // divides p3–p4 in ratio d : 1. That is the crossing point when p3 and p4 lie on
            // opposite sides; p4 on the line makes the divisor area zero.
            float d = FArea(p1, p2, p3) / FArea(p1, p2, p4);
            return new Vector2((p3.x + d * p4.x) / (1 + d), (p3.y + d * p4.y) / (1 + d));
        }

        #endregion //相交


        /// <summary>
        /// 获取线段相交的点
        /// </summary>
        /// <returns></returns>
        public static Vector2 Getcrosspoint(Vector2 a, Vector2 a1, Vector2 b, Vector2 b1)
        {
            Vector2 i;
            Vector2 p;
            float k, m;
            // Finds where segment a–a1 crosses line b–b1. k and m are proportional to the
            // distances of a and a1 from that line, and s = k / (k + m) is the fraction along
            // a–a1. Example: a (0,−1), a1 (0,3), b (−1,0), b1 (1,0) give k 2, m 6, s 0.25 and the
            // point (0,0). It expects a and a1 on opposite sides, as IsMeet checks before each
            // call here.
            i = b1 - b;
            k = Math.Abs(Cross(i, a - b));
            m = Math.Abs(Cross(i, a1 - b));
            float s = k / (k + m);
            p = a1 - a;
            p = new Vector2(p.x * s, p.y * s);
            return a + p;
        }

        //点是否在四边形内
        public static bool IsQuadInter(Vector2 upLeft, Vector2 lowerLeft, Vector2 upRight, Vector2 lowerRight, Vector2 target)
        {
            //当前方向，点在面内，取出的方向范围内
            float inZ1 = (upLeft.x - lowerLeft.x) * (target.y - lowerLeft.y) - (upLeft.y - lowerLeft.y) * (target.x - lowerLeft.x);
            // Each inZ is the cross of an edge direction with target minus that edge's start,
            // walking lowerLeft → upLeft → upRight → lowerRight → lowerLeft.
            float inZ2 = (upRight.x - upLeft.x) * (target.y - upLeft.y) - (upRight.y - upLeft.y) * (target.x - upLeft.x);
            float inZ3 = (lowerRight.x - upRight.x) * (target.y - upRight.y) - (lowerRight.y - upRight.y) * (target.x - upRight.x);
            float inZ4 = (lowerLeft.x - lowerRight.x) * (target.y - lowerRight.y) - (lowerLeft.y - lowerRight.y) * (target.x - lowerRight.x);
            // Accepting all-positive or all-negative signs makes the test work for either winding
            // of a convex quadrilateral; a point on an edge gives a zero and is reported outside.
            if ((inZ1 > 0 && inZ2 > 0 && inZ3 > 0 && inZ4 > 0)
                || (inZ1 < 0 && inZ2 < 0 && inZ3 < 0 && inZ4 < 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 矩形框和线的交点获取，返回交点
        /// </summary>
        public static List<Vector3> LineMeetQuad(Vector2 upLeft, Vector2 lowerLeft, Vector2 upRight, Vector2 lowerRight, Vector2 _p1, Vector2 _p2)
        {
            // Crossings are appended in edge order top, left, right, bottom as Vector3 with z 0,
            // not sorted by distance. A segment through a corner matches both adjacent edges and
            // can add the same point twice.
            List<Vector3> _result = new List<Vector3>();
            AddMeetVec(_result, upLeft, upRight, _p1, _p2);
            AddMeetVec(_result, upLeft, lowerLeft, _p1, _p2);
            AddMeetVec(_result, lowerRight, upRight, _p1, _p2);
            AddMeetVec(_result, lowerLeft, lowerRight, _p1, _p2);
            return _result;
        }

        //判断是否相交，相交则添加
        public static void AddMeetVec(List<Vector3> _result, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            // Getcrosspoint places the point on p1–p2, at its crossing with line p3–p4.
            if (IsMeet(p1, p2, p3, p4))
            {
                _result.Add(Getcrosspoint(p1, p2, p3, p4));
            }
        }
    }

    /// <summary>
    /// 二维平面中的一条直线
    /// </summary>
    public class TwoDimensionLine
    {
        /// <summary>
        /// The line is stored as A·x + B·y + C = 0; A and B are not normalised, so the value at a
        /// point is proportional to its distance, not equal to it.
        /// </summary>
        public float A;
        public float B;
        public float C;
        /// <summary>
        /// Slope −A/B; a vertical line (B of 0) also reports 0, the same as a horizontal one.
        /// </summary>
        public float K
        {
            get
            {
                if (B == 0)
                {
                    return 0;
                }
                return (-1 * A) / B;
            }
        }

        /// <summary>
        /// 根据两点构建直线
        /// </summary>
        public void TwoPointInit(Vector2 point1, Vector2 point2)
        {
            // uv runs from point2 to point1, and the sign of A·x + B·y + C follows that direction.
            // Point1 (0,0) and point2 (1,0) give A 0, B 1, C 0, so IsToLineTop means y ≥ 0;
            // swapping the points flips it to y ≤ 0.
            Vector2 uv = point1 - point2;
            PointToVectorInit(point1, uv);
        }

        /// <summary>
        /// 根据点和方向向量构建直线
        /// </summary>
        public void PointToVectorInit(Vector2 point, Vector2 uv)
        {
            // The normal (uv.y, −uv.x) is perpendicular to uv, and C makes A·point.x + B·point.y +
            // C zero, so the line passes through point.
            A = uv.y;
            B = -uv.x;
            C = ((point.y * uv.x) - (point.x * uv.y));
        }

        /// <summary>
        /// 根据线，生成经过该点且平行于该线的线
        /// </summary>
        public void PointToLineInit(TwoDimensionLine line, Vector2 point)
        {
            A = line.A;
            B = line.B;
            // Copies the normal and solves C so the line passes through point; equal A and B are
            // what let InTwoLine compare C values.
            C = -(line.A * point.x) - (line.B * point.y);
        }

        /// <summary>
        /// 判断点是否在直线在上方 
        /// </summary>
        public bool IsToLineTop(Vector2 point)
        {
            // Points exactly on the line count as top.
            return (A * point.x + B * point.y + C >= 0);
        }

        /// <summary>
        /// 判断点是否在该直线上
        /// </summary>
        public bool IsToLine(Vector2 point)
        {
            // The 0.005 tolerance applies to the unnormalised value, so it tightens as the length
            // of (A, B) grows.
            return (Mathf.Abs(A * point.x + B * point.y + C) <= 0.005f);
        }

        /// <summary>
        /// 判断点是否在两条平行直线之间
        /// </summary>
        /// <returns>在两直线之间返回true</returns>
        /// <param name="_line1">Line1.</param>
        /// <param name="_line2">Line2.</param>
        /// <param name="_pos">Position.</param>
        public static bool InTwoLine(TwoDimensionLine _line1, TwoDimensionLine _line2, Vector2 _pos)
        {
            // Lines whose K values differ by 0.001 or more count as non-parallel, and no point is
            // between them.
            if (Mathf.Abs(_line1.K - _line2.K) >= 0.001f)
            {
                return false;
            }

            TwoDimensionLine _topLine = null;
            TwoDimensionLine _bottomLine = null;
            // With equal A and B, the value at a point is v + C for a shared v, so the point is
            // between when v + C_small < 0 ≤ v + C_large. Example: y = 0 (C 0) and its parallel
            // through (0,2) (C −2) accept 0 ≤ y < 2.
            if (_line1.C < _line2.C)
            {
                _topLine = _line1;
                _bottomLine = _line2;
            }
            else
            {
                _topLine = _line2;
                _bottomLine = _line1;
            }
            return (!_topLine.IsToLineTop(_pos)) && _bottomLine.IsToLineTop(_pos);
        }
    }

    /// <summary>
    /// 任意多边形
    /// </summary>
    public class Polygon
    {
        /// <summary>
        /// Vertices in traversal order, with the first repeated at the end, so edge i runs from
        /// vectorList[i] to vectorList[i + 1] and the last edge closes the ring.
        /// </summary>
        private List<Vector3> vectorList = new List<Vector3>();
        public Polygon(Transform _tran, Vector3 _pos, bool isClockwise)
        {
            // A null transform or one with no children leaves the list empty.
            if (_tran == null || _tran.childCount == 0)
            {
                return;
            }

            if (isClockwise)
            {
                for (int i = 0; i < _tran.childCount; i++)
                {
                    // Each vertex is a child's position relative to _tran, shifted by _pos.
                    vectorList.Add(_tran.GetChild(i).localPosition + _pos);
                }

                vectorList.Add(_tran.GetChild(0).localPosition + _pos);
            }
            else
            {
                // Reversed child order; the closing vertex is the last child, which is the first
                // one added here.
                for (int i = _tran.childCount - 1; i >= 0; i--)
                {
                    vectorList.Add(_tran.GetChild(i).localPosition + _pos);
                }
                vectorList.Add(_tran.GetChild(_tran.childCount - 1).localPosition + _pos);
            }
        }

        /// <summary>
        /// 点是否在多边形中：原理是判断这个点是否都在线段的一侧
        /// </summary>
        /// <param name="_point">_point.</param>
        public bool IsPolygonInter(Vector2 _point)
        {
            // Convex-polygon test: the point is inside unless two edges see it on opposite sides.
            // An empty list has no edges, so this returns true.
            bool _hasPos = false;
            bool _hasNeg = false;
            for (int i = 0; i < vectorList.Count - 1; i++)
            {
                Vector2 _pos1 = vectorList[i];
                Vector2 _pos2 = vectorList[i + 1];
                TwoDimensionLine _line = new TwoDimensionLine();
                _line.TwoPointInit(_pos1, _pos2);
                // Every edge must see the point on the same side; a point exactly on an edge line
                // does not constrain it.
                float _side = _line.A * _point.x + _line.B * _point.y + _line.C;
                if (_side > 0)
                {
                    _hasPos = true;
                }
                else if (_side < 0)
                {
                    _hasNeg = true;
                }
                if (_hasPos && _hasNeg)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 求线段和任意多边形的交点
        /// </summary>
        /// <param name="_start">开始</param>
        /// <param name="_end">结束</param>
        public Vector2 PointIntersect(Vector2 _start, Vector2 _end)
        {
            // Because an empty polygon counts as containing every point, PointIntersect then
            // always returns _start.
            if (IsPolygonInter(_start)) //起点在多边形里面则返回起点
            {
                return _start;
            }

            List<Vector3> meetResult = new List<Vector3>();
            for (int i = 0; i < vectorList.Count - 1; i++) //当是0的时候不进入
            {
                Vector2 _pos1 = vectorList[i];
                Vector2 _pos2 = vectorList[i + 1];

                MathUtils.AddMeetVec(meetResult, _start, _end, _pos1, _pos2); //如果相交则添加

                // Scanning stops at two crossings, so only the first two in edge order are
                // compared. A segment through a vertex records that vertex for both edges sharing
                // it.
                if (meetResult.Count >= 2) //相交有两个才退出
                {
                    break;
                }
            }

            // Of two crossings, the one nearer _start is returned. A single crossing is returned
            // as is, and with none _end comes back unchanged.
            if (meetResult.Count >= 2)
            {
                float dis1 = Vector3.Distance(_start, meetResult[0]);
                float dis2 = Vector3.Distance(_start, meetResult[1]);

                if (dis1 > dis2)
                {
                    return meetResult[1];
                }
                else
                {
                    return meetResult[0];
                }
            }
            else if (meetResult.Count == 1)
            {
                return meetResult[0];
            }
            else
            {
                return _end;
            }
        }
    }

    /// <summary>
    /// 四边形
    /// </summary>
    public class Quadrangle
    {
        //左上角
        private Vector3 Left;

        //右上角
        private Vector3 Top;

        //右下角
        private Vector3 Right;

        //左下角
        private Vector3 Bottom;

        public Quadrangle(Transform _tran, Vector3 _pos)
        {
            // Corners come from children 0–3 in that order; with fewer than four children every
            // corner stays at the zero vector.
            if (_tran.childCount < 4)
            {
                return;
            }

            Left = _tran.GetChild(0).localPosition + _pos;
            Top = _tran.GetChild(1).localPosition + _pos;
            Right = _tran.GetChild(2).localPosition + _pos;
            Bottom = _tran.GetChild(3).localPosition + _pos;
        }

        /// <summary>
        /// 求线段和四边形的交点
        /// </summary>
        /// <param name="_start">开始</param>
        /// <param name="_end">结束</param>
        public Vector2 PointIntersect(Vector2 _start, Vector2 _end)
        {
            // IsQuadInter walks Bottom → Left → Top → Right, the same ring whose four edges are
            // tested below.
            if (MathUtils.IsQuadInter(Left, Bottom, Top, Right, _start)) //起点在四边形里面则返回起点
            {
                return _start;
            }

            List<Vector2> meetResult = new List<Vector2>();
            //判断是否和左上角得边相交 方法判断
            if (MathUtils.IsMeet(_start, _end, Top, Left))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Top, Left));
            }

            //判断是否和左下角得边相交
            if (MathUtils.IsMeet(_start, _end, Bottom, Left))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Bottom, Left));
            }

            //判断是否和右上角得边相交
            if (MathUtils.IsMeet(_start, _end, Top, Right))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Top, Right));
            }

            //判断是否和右下角得边相交
            if (MathUtils.IsMeet(_start, _end, Right, Bottom))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Right, Bottom));
            }

            // Only the first two crossings found are compared; a segment through a corner can make
            // both of them the same point.
            if (meetResult.Count >= 2)
            {
                float dis1 = Vector3.Distance(_start, meetResult[0]);
                float dis2 = Vector3.Distance(_start, meetResult[1]);

                if (dis1 > dis2)
                {
                    return meetResult[1];
                }
                else
                {
                    return meetResult[0];
                }
            }
            else if (meetResult.Count == 1)
            {
                return meetResult[0];
            }
            else
            {
                return _end;
            }
        }
    }


    /// <summary>
    /// 这是一个用于计算的不经过设置的棋盘格
    /// </summary>
    public class TileQuad
    {
        Vector2 center;
        float width, height;

        public float Width { get { return width; } }
        public float DWidth { get { return width / 2; } }
        public float Height { get { return height; } }
        public float DHeight { get { return height / 2; } }

        /// <summary>
        /// The corners are the midpoints of the bounding box's sides, so the shape is a diamond.
        /// Center (0,0), width 2, height 1 give Left (−1,0), Right (1,0), Top (0,0.5), Bottom
        /// (0,−0.5).
        /// </summary>
        public Vector2 Top { get { return new Vector2(center.x, center.y + DHeight); } }
        public Vector2 Bottom { get { return new Vector2(center.x, center.y - DHeight); } }
        public Vector2 Left { get { return new Vector2(center.x - DWidth, center.y); } }
        public Vector2 Right { get { return new Vector2(center.x + DWidth, center.y); } }

        public TileQuad(Vector2 _center, float _width, float _height)
        {
            center = _center;
            width = _width;
            height = _height;
        }

        /// <summary>
        /// 求线段和四边形的交点
        /// </summary>
        /// <param name="_start">开始</param>
        /// <param name="_end">结束</param>
        public Vector2 PointIntersect(Vector2 _start, Vector2 _end)
        {
            // Same path as Quadrangle.PointIntersect on the computed corners. From (−2,0) to (2,0)
            // on the diamond above, the Top–Left and Bottom–Left edges both yield (−1,0), so that
            // corner is returned.
            if (MathUtils.IsQuadInter(Left, Bottom, Top, Right, _start)) //起点在四边形里面则返回起点
            {
                return _start;
            }

            List<Vector2> meetResult = new List<Vector2>();
            //判断是否和左上角得边相交 方法判断
            if (MathUtils.IsMeet(_start, _end, Top, Left))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Top, Left));
            }

            //判断是否和左下角得边相交
            if (MathUtils.IsMeet(_start, _end, Bottom, Left))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Bottom, Left));
            }

            //判断是否和右上角得边相交
            if (MathUtils.IsMeet(_start, _end, Top, Right))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Top, Right));
            }

            //判断是否和右下角得边相交
            if (MathUtils.IsMeet(_start, _end, Right, Bottom))
            {
                meetResult.Add(MathUtils.Getcrosspoint(_start, _end, Right, Bottom));
            }

            if (meetResult.Count >= 2)
            {
                float dis1 = Vector3.Distance(_start, meetResult[0]);
                float dis2 = Vector3.Distance(_start, meetResult[1]);

                if (dis1 > dis2)
                {
                    return meetResult[1];
                }
                else
                {
                    return meetResult[0];
                }
            }
            else if (meetResult.Count == 1)
            {
                return meetResult[0];
            }
            else
            {
                return _end;
            }
        }
    }
}
