/*
 * Shows or hides the "EffectRoot" child as a badge for unread investigations. The badge follows a
 * static counter: each SpySuccess event adds one and each ReadInvestigation event subtracts the
 * number it carries. The counter is static, so every instance shares it and it keeps its value
 * after a bar is destroyed. Listeners are added in OnAwake, and OnStart then sets the first
 * visibility. OnDestroy calls RemoveEvent for the same two event names.
 */
using HonorFore.App;
using UnityEngine;
using HonorCore.Enent;

namespace GameLib
{
    public class InvestigationHintBar : MonoSwitch
    {
        private Transform m_EffectRoot;

        /// <summary>
        /// Count of unread investigations, shared by all instances and kept between 0 and 10.
        /// </summary>
        static int NewInvestigation = 0;
        //初始化变量
        public override void OnAwake()
        {
            base.OnAwake();
            m_EffectRoot = transform.Find("EffectRoot");
            m_EffectRoot.localPosition = new Vector3(-156.16f, 0, 0);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SpySuccess, new EventCallBack(SpySuccess));
            AppMain.Instance.GlobalEvent.AddEvent(eName.ReadInvestigation, new EventCallBack(ReadInvestigation));
        }

        //开始逻辑
        protected override void OnStart()
        {
            base.OnStart();
            // Moving the effect to the first sibling draws it behind the bar's other UI children.
            m_EffectRoot.SetAsFirstSibling();
            // Sets the starting visibility from the shared counter, because events may have fired
            // before this bar existed.
            m_EffectRoot.gameObject.SetActive(NewInvestigation > 0);
        }

        //逻辑方法
        private void SpySuccess(params object[] args)
        {
            NewInvestigation++;
            // Caps the count at 10. For example, a count of 10 plus one gives 11, which is stored
            // as 10.
            NewInvestigation = NewInvestigation > 10 ? 10 : NewInvestigation;
            RefreshState();
        }

        private void ReadInvestigation(params object[] args)
        {
            // args[0] must be a boxed int, or the cast throws. It is the number of investigations
            // just read.
            int index = (int)args[0];
            NewInvestigation -= index;
            // Floors the count at zero. For example, a count of 3 minus 5 gives -2, which is
            // stored as 0.
            NewInvestigation = NewInvestigation < 0 ? 0 : NewInvestigation;
            RefreshState();
        }

        private void RefreshState()
        {
            if (NewInvestigation > 0)
            {
                m_EffectRoot.gameObject.SetActive(true);
            }
            else
            {
                m_EffectRoot.gameObject.SetActive(false);
            }
        }
        //销毁
        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SpySuccess, new EventCallBack(SpySuccess));
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReadInvestigation, new EventCallBack(ReadInvestigation));
        }
    }
}
