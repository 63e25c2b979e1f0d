/*
 * Clips a line segment to an axis-aligned rectangle by midpoint subdivision. Init stores the two
 * endpoints and two opposite window corners, and MidpointSubdivisionAlgorithm then writes the
 * result into clippedLine. Endpoints inside the window are kept, and each outside end is replaced
 * by bisecting from it toward a point known to be inside. For a segment with both ends outside,
 * that inside point is its crossing with one of the window's diagonals, and a segment that misses
 * the window comes out as two zero vectors.
 */
using UnityEngine;

namespace GameLib
{
    public class MyClip
    {
        //输出端点，用于传出被裁剪后的端点坐标
        public Vector2[] clippedLine = new Vector2[2];
        //用于保存未裁剪前的端点坐标
        Vector2[] _clippingLine = new Vector2[2];
        //用于保存窗口
        Vector2[] _window = new Vector2[2];

        /// <summary>
        /// 屏幕
        /// </summary>
        public MyClip()
        {
        }

        /// <summary>
        /// 显示区域
        /// </summary>
        /// <param name="linePoint1"></param>
        /// <param name="linePoint2"></param>
        /// <param name="screenLeftUp"></param>
        /// <param name="screenRightDown"></param>
        public void Init(Vector2 linePoint1,Vector2 linePoint2,Vector2 screenLeftUp,Vector2 screenRightDown)
        {
            // No clipping happens here, and the corners may be given in either order because
            // JudgePointInnerOrOuter sorts them.
            this._clippingLine[0] = linePoint1;
            this._clippingLine[1] = linePoint2;
            _window[0] = screenLeftUp;
            _window[1] = screenRightDown ;
        }

        /// <summary>
        /// 判断 p点是在window影响区域内还是区域外。
        /// </summary>
        /// <param name="p">判断点</param>
        /// <returns>true 为影响区内， false为影响区外。</returns>
        bool JudgePointInnerOrOuter(Vector2 p, Vector2[] m_window)
        {
            // Builds min and max corners from the two window points, so corner order does not
            // matter; points on the border count as inside.
            Vector2 p_leftup;
            Vector2 p_rightdown;
            //根据bool类型获取影响区域左上角点，和右下角点
            p_leftup.x = m_window[0].x > m_window[1].x ? m_window[1].x : m_window[0].x;
            p_rightdown.x = m_window[0].x <= m_window[1].x ? m_window[1].x : m_window[0].x;
            p_leftup.y = m_window[0].y > m_window[1].y ? m_window[1].y : m_window[0].y;
            p_rightdown.y = m_window[0].y <= m_window[1].y ? m_window[1].y : m_window[0].y;
            //如果x,y 跃居出了左上角右下角的范围则返回false 否则返回true
            if ((p.x < p_leftup.x) || (p.x > p_rightdown.x) || (p.y < p_leftup.y) || (p.y > p_rightdown.y))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 用于快速二分查找。out1,为影响区域外的点，inn为影响区域内的点。是根据起始点不同而换的。
        /// </summary>
        /// <param name="out1"></param>
        /// <param name="inn"></param>
        /// <returns></returns>
        Vector2 BSearch(Vector2 out1, Vector2 inn, Vector2[] m_window)
        {
            Vector2 midpoint;//申明一个顶点
            bool judgeFlag;//用于保存判断点是否在影响区域。

            //计算中点
            float x_dis = inn.x - out1.x;
            float y_dis = inn.y - out1.y;
            midpoint.x = out1.x + x_dis / 2;
            midpoint.y = out1.y + y_dis / 2;
            // Assumes inn is inside and out1 is outside, then halves the gap until they are within
            // 1 unit on both axes and returns the inside point. Example with the window starting
            // at x = 5: out (0,0) and in (8,0) give midpoints 4 (out), 6 (in) and 5 (in); the gap
            // is then 1, so the loop stops and returns (5,0).
            while (Mathf.Abs(out1.x - inn.x) > 1 || Mathf.Abs(out1.y - inn.y) > 1)
            {
                judgeFlag = JudgePointInnerOrOuter(midpoint,m_window);//判断这个是中点的位置
                if (judgeFlag)//如果是窗口内的点，将中点赋值给inn,即是内点
                {
                    inn = midpoint;
                }
                else//如果是窗口外的点，将中点赋值给out1,即是外点.
                {
                    out1 = midpoint;
                }
                x_dis = inn.x - out1.x;
                y_dis = inn.y - out1.y;
                midpoint.x = out1.x + x_dis / 2;
                midpoint.y = out1.y + y_dis / 2;
            }
            return inn;
        }

        /// <summary>
        /// 判断两线段是否有交点
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        bool JudgeLineToLine(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            //先算(b-a) "X"  (c - a) 的值。
            float f1 = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);//该式子的废弃是表示 (b-a)和(c-a) 两两向量是相差了多少的面积。
            //再算(b-a) "X" (d - a)的值
            float f2 = (b.x - a.x) * (d.y - a.y) - (b.y - a.y) * (d.x - a.x);
            //把F1和F2 直接相乘，如果结果大于0，则放生了 c,d 在(a - b）向量的同一侧。 则不可能有交点。
            f1 *= f2;

            // Same test from the other side: a and b checked against the line through c and d.
            float f3 = (d.x - c.x) * (a.y - c.y) - (d.y - c.y) * (a.x - c.x);
            float f4 = (d.x - c.x) * (b.y - c.y) - (d.y - c.y) * (b.x - c.x);

            f3 *= f4;

            // Each product is ≤ 0 when the two points lie on opposite sides or one of them touches
            // the line, so touching and collinear segments also count as meeting.
            if (f1 <= 0 && f3 <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 求两线段所在直线的交点
        /// </summary>
        /// <param name="out1"></param>
        /// <param name="out2"></param>
        /// <param name="point1"></param>
        /// <param name="point11"></param>
        /// <returns></returns>
        Vector2 GetPoint(Vector2 out1, Vector2 out2, Vector2 point1, Vector2 point11)
        {
            Vector2 BePoint;
            float f1 = out2.x - out1.x;
            float f2 = point1.x - point11.x;
            float f3 = out2.y - out1.y;
            float f4 = point1.y - point11.y;
            float f5 = point1.x - out1.x;
            float f6 = point1.y - out1.y;
            float f7 = f1 * f4 - f2 * f3;
            // m is the parameter along out1→out2 where the lines cross, and f7 is zero for
            // parallel lines, which callers exclude with IsParallel. Example: (0,0)–(4,4) against
            // (0,4)–(4,0) gives f7 = 32 and m = 16 / 32 = 0.5, so the point is (2,2).
            float m = (f4 * f5 - f2 * f6) / f7;
            BePoint.x= out1.x + m * (out2.x - out1.x);
            BePoint.y= out1.y + m * (out2.y - out1.y);
            return BePoint;
        }

        /// <summary>
        /// 判断两线段所在直线是否平行（含共线）
        /// </summary>
        bool IsParallel(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            // Uses an exact comparison with 0, so only exactly parallel directions count.
            return (b.x - a.x) * (d.y - c.y) - (b.y - a.y) * (d.x - c.x) == 0;
        }

        /// <summary>
        /// 中点分割法算法实现
        /// </summary>
        public void MidpointSubdivisionAlgorithm()
        {
            //取出原本未裁剪的端点。
            Vector2 p1 = _clippingLine[0];
            Vector2 p2 = _clippingLine[1];
            bool p1_out = !JudgePointInnerOrOuter(p1, _window);
            //取出p2 的外内属性
            bool p2_out = !JudgePointInnerOrOuter(p2, _window);

            //外点
            Vector2 out1 = Vector2.zero;
            Vector2 out2 = Vector2.zero;

            Vector2 inners = Vector2.zero;
            Vector2 innere = Vector2.zero;

            //声明一个交点 ，如何得出交点在后面会用到。
            Vector2 petpoint;
            // Both ends inside: the segment is returned unchanged.
            if (!p1_out && !p2_out)//两端点均在区域内
            {
                inners = p1;
                innere = p2;
            }

            if (!p1_out && p2_out || p1_out && !p2_out)//有一端的点在区域内
            {
                // One end inside: the bisection result goes to clippedLine[0] and the inside end
                // to clippedLine[1], so when p1 is the inside end the output order is reversed.
                if (!p1_out)//如果 p1是内点
                {
                    out1 = p2; //外点
                    innere = inners = p1;
                }
                else//否则p1就是外点
                {
                    out1 = p1;
                    innere = inners = p2;
                }
                //用二分 找起临界的那个内点，保存到交点表内
                inners = BSearch(out1, inners, _window); ;
            }
            if (p1_out && p2_out)
            {
                out1 = p1;
                out2 = p2;
                //求出来窗口左上角点为p1_left ， 右下角点 p2_right
                Vector2 p1_left = _window[0];
                // The two window corners and the two mixed points give the rectangle's two
                // diagonals. Any crossing with a diagonal lies inside the window, which supplies
                // the inside start for both bisections.
                Vector2 p2_right = _window[1];
                //求出来，窗口的左下角点p2_left, 和右上角点p1_right；
                Vector2 p2_left;
                p2_left.x = _window[0].x;
                p2_left.y = _window[1].y;
                Vector2 p1_right;
                p1_right.x = _window[1].x;
                p1_right.y = _window[0].y;
                // Parallel pairs are excluded because GetPoint would divide by zero for them.
                bool leftline_judge = JudgeLineToLine(out1, out2, p1_left, p2_right) && !IsParallel(out1, out2, p1_left, p2_right);
                bool rightline_judege = JudgeLineToLine(out1, out2, p2_left, p1_right) && !IsParallel(out1, out2, p2_left, p1_right);

                if (leftline_judge || rightline_judege)
                {
                    //如果与 左边线相交
                    if (leftline_judge)
                    {
                        //求出交点
                        petpoint = GetPoint(out1, out2, p1_left, p2_right);
                    }
                    else//否则相交的就是右边线了
                    {
                        petpoint = GetPoint(out1, out2, p2_left, p1_right);
                    }
                    // The first diagonal crossing found is used; bisecting from it toward out1 and
                    // toward out2 then gives the two border points.
                    innere = inners = petpoint;
                    //二分法 挨个交点
                    inners = BSearch(out1, inners, _window);
                    innere = BSearch(out2, innere, _window);
                }
                else
                { //说明与 窗口相离
                    // Neither diagonal is crossed, so the segment is treated as missing the window
                    // and both outputs are zero.
                    inners = new Vector2(0, 0);
                    innere = new Vector2(0, 0);
                }
            }

            //把裁剪后的端点拷贝到clippedLine 里面
            clippedLine[0].x = inners.x;
            clippedLine[0].y = inners.y;
            clippedLine[1].x = innere.x;
            clippedLine[1].y = innere.y;

        }
    }
}
