/*
 * Sets a text item's content and resizes the item's height to fit. The number of wrapped lines is
 * estimated from character counts rather than measured from the rendered text. Callers read
 * SizeDeltaY afterwards to lay out the items.
 */
using HonorFore.App;
using HonorCore;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.Asset;

namespace GameLib
{
    public class LookForDetailItem : MonoSwitch
    {
        private Text m_Content;
        private Transform m_Transform;
        private float m_SizeDeltaY;
        public float SizeDeltaY
        {
            get
            {
                return m_SizeDeltaY;
            }
        }
        public void InitItem(string info)
        {
            m_Transform = transform;
            m_Content = m_Transform.Find("Content").GetComponent<Text>();
            m_Content.text = info;
            string[] lines = info.Split('\n');
            int linesDelta = 0;
            float maxWidth = m_Content.transform.GetComponent<RectTransform>().sizeDelta.x;
            for (int i = 0; i < lines.Length; i++)
            {
                string lineStr = lines[i];
                List<string> strList = StringUtils.TargetStirngList('<', '>', lineStr);
                for (int j = 0; j < strList.Count; j++)
                {
                    lineStr = lineStr.Replace(strList[j], "");
                }
                // Each character counts as one font size wide; for font size 20 and width 200, a
                // 25-character line gives 500/200 = 2.5, which adds 2 extra wrapped lines.
                float strWidthSum = lineStr.Length * m_Content.fontSize;
                var wrapLines = strWidthSum / maxWidth;
                // The cast truncates, so a partly filled final line adds nothing beyond the line
                // counted for it after the loop.
                linesDelta += (int)wrapLines;
            }
            linesDelta += lines.Length;
            Vector2 size = (m_Transform as RectTransform).sizeDelta;
            // Adds 10 plus half a font size of padding; with 3 counted lines at font size 20, the
            // height is 10 + 60 + 10 = 80.
            m_SizeDeltaY = size.y = 10 + linesDelta  * (m_Content.fontSize) + m_Content.fontSize * 0.5f;
            (m_Transform as RectTransform).sizeDelta = size;
        }


    }
}
