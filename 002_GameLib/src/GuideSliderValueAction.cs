/*
 * Sets a UI slider's range and value from config as a guide step. Execute resolves the slider in
 * stages: the transform under the UI manager on one call, then its Slider component on a later
 * call. Only after that does it write the values and mark the step ready.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    #region 引导功能-滑动条设置进度
    //设置滑动进度条的数值
    public class GuideSliderValueAction : GuideAction
    {
        private string m_Path;
        private int m_MinValue;
        private int m_MaxValue;
        private int m_NowValue;
        private Slider m_Slider;
        private Transform m_SliderTrans;
        public GuideSliderValueAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_Path = config.Param[0][0];

            m_MinValue = StringUtils.Str2Int(config.Param[1][0]);
            m_MaxValue = StringUtils.Str2Int(config.Param[1][1]);
            m_NowValue = StringUtils.Str2Int(config.Param[1][2]);
        }
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }
            SetMask();
            if (m_SliderTrans == null)
            {
                m_SliderTrans = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>().transform.Find(m_Path);
            }
            else
            {
                m_Slider = m_SliderTrans.GetComponent<Slider>();
            }
            // While the slider is missing or hidden, the step returns true without setting
            // IsCanNext, so it stays pending.
            if (m_Slider == null || !m_Slider.gameObject.activeInHierarchy)
            {
                return true;
            }

            // The range is written before the value so the value fits the new bounds; config
            // 0,100,30 gives a 0–100 slider at 30.
            m_Slider.minValue = m_MinValue;
            m_Slider.maxValue = m_MaxValue;
            m_Slider.value = m_NowValue;
            this.IsCanNext = true;
            return true;
        }
    }
    #endregion
}
