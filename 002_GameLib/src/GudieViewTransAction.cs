/*
 * Shows or hides a UI object as a guide step. The object is found by path under the AorUIManager
 * transform, and it is activated when Param[1][0] is "1" and deactivated for any other value.
 */
using HonorFore.GUI.AorUI;
using UnityEngine;

namespace GameLib
{
    public class GudieViewTransAction : GuideAction
    {
        private RectTransform m_Target;
        private string m_BtnPath;
        private bool m_State;
        public GudieViewTransAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_BtnPath = Config.Param[0][0];
            m_State = Config.Param[1][0] == "1";
        }

        public override bool Execute()
        {
            if (!Condition()) return false;
            SetMask();
            // The lookup repeats on every call until the path resolves. Until then Execute returns
            // false and IsCanNext stays unset.
            if (m_Target == null)
            {
                Transform found = Main.Inst.GetManager<AorUIManager>().transform.Find(m_BtnPath);
                if (found != null)
                    m_Target = found.GetComponent<RectTransform>();
            }

            if (m_Target == null)
                return false;

            if (m_Target.gameObject.activeSelf != m_State)
                m_Target.gameObject.SetActive(m_State);

            IsCanNext = true;
            return true;
        }

    }
}
