/*
 * Tracks one marquee message's text, accumulated time and visibility.
 */
using UnityEngine;

namespace GameLib
{
    public class MarqueeInfo
    {
        public int m_Time;      // 累计时长
        public string m_Content; // 跑马灯内容
        public bool m_bIsShow;  //是否正在显示
    }

}
