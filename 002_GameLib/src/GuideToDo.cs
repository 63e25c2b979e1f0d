/*
 * Drives one triggered guide as a scene object. It asks for TriggerGuideWindow to be opened and,
 * on every update while that window exists, polls the guide's Execute; when the guide reports the
 * end, Compelete stores the follow-up guide id if there is one and notifies TriggerGuideModel.
 * Dispose then removes the guide from the model, closes the window once no guide is running, and
 * destroys the object, whose OnDestroy dispatches EndGuide.
 */
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class GuideToDo : MonoSwitch
    {
        public long GuideSid
        {
            get { return m_Guide.Config.id; }
        }

        GuideSteps m_Guide;

        /// <summary>
        /// True while an open request for the window is pending, so OnUpdate does not re-open it
        /// every frame.
        /// </summary>
        bool m_IsInOpen;

        public static GuideToDo Creat(GuideSteps guide)
        {
            var obj = new GameObject();
            obj.name = "GuideToDo" + guide.Config.id;
            var g = obj.AddComponent<GuideToDo>();
            g.m_Guide = guide;
            return g;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (TriggerGuideWindow.Instance == null)
            {
                m_IsInOpen = true;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TriggerGuideWindow);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.EndGuide);
            if (m_Guide != null) m_Guide.Dispose();
        }

        protected override void OnUpdate()
        {
            if (TriggerGuideWindow.Instance != null)
            {
                // Clearing the flag once the window exists lets a later closing of the window
                // trigger a new open request.
                if (m_IsInOpen)
                {
                    m_IsInOpen = false;
                }
                OnExecute();
                return;
            }
            if (!m_IsInOpen)
            {
                m_IsInOpen = true;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TriggerGuideWindow);
            }
        }

        void OnExecute()
        {
            if (m_Guide.Execute())
            {
                Compelete();
            }
        }

        public void SetNext()
        {
            m_Guide.SetIndex(m_Guide.Index + 1);
        }

        /// <summary>
        /// Moves the guide forward by the given amount: from index 1, SetAddIndex(2) lands on 3.
        /// </summary>
        public void SetAddIndex(int index)
        {
            m_Guide.SetIndex(m_Guide.Index + index);
        }

        public void Compelete()
        {
            // A non-zero NextId becomes the player's guide step, and GuideViewCheckExcute is
            // dispatched after the model is told.
            if (m_Guide.NextId != 0)
            {
                PlayerModel.Inst.guideStep = m_Guide.NextId;
                TriggerGuideModel.Instance.OnCompelete();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                Dispose();
            }
            else
            {
                TriggerGuideModel.Instance.OnCompelete();
                Dispose();
            }
        }

        public void Dispose()
        {
            if (m_Guide != null) m_Guide.Dispose();
            TriggerGuideModel.Instance.RemoveTriggerGuideById(GuideSid);
            // The window stays open while the model still reports a guide in progress.
            if (TriggerGuideWindow.Instance != null && !TriggerGuideModel.Instance.IsInGuide)
            {
                TriggerGuideWindow.Instance.Close();
            }
            Destroy(gameObject);
        }
    }
}
