/*
 * Window that plays system-type marquee messages through the same fetch, scroll and finish loop
 * used for player messages. Here the scroll width is padded by 60, the duration scales with mask
 * plus text width, and an empty queue also asks MarqueeModel to hide the marquee view.
 * m_bIsPlaying guards against overlapping scrolls, and Marquee_Update restarts the loop only when
 * idle. The static window reference lets Release close the view from anywhere once an instance has
 * started.
 */
using DG.Tweening;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
	public class MarqueeView : AorWindowBase
	{
		private GameObject m_objMarquee;
		private Text m_txtMarquee;
		private RectTransform m_rectTxtMarquee;
        private RectTransform m_rectMask;
        private bool m_bIsPlaying;
        private float nWidth;
        private MarqueeInfo m_MarqueeInfo;
        /// <summary>
        /// Static so that Release can check it without an instance. It is set in OnStart.
        /// </summary>
        private static AorWindowBase m_kWindowBase;

        protected override void OnStart()
        {
            base.OnStart();

            m_kWindowBase = gameObject.GetComponent<AorWindowBase>();

            m_objMarquee = UIUtils.GetChild(gameObject, "Info");
            m_txtMarquee = UIUtils.GetChild<Text>(gameObject, "Info/Mask/Text");
            m_rectTxtMarquee = m_txtMarquee.GetComponent<RectTransform>();
            m_rectMask = UIUtils.GetChild(m_objMarquee, "Mask").GetComponent<RectTransform>();
            AppMain.Instance.GlobalEvent.AddEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);

            // The mask width plus 60 units of padding sets both the start offset and the travel.
            nWidth = m_rectMask.sizeDelta.x + 60;

            ParseNextMsg();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);
        }

        private void CloseView()
        {
            m_objMarquee.SetActive(false);
		}

        private void OnReceiveMarqueeUpdate(params object[] args)
        {
            if (!m_bIsPlaying)
            {
                ParseNextMsg();
            }
        }

        private void ParseNextMsg()
        {
            m_MarqueeInfo = MarqueeModel.Instance.GetMarquee(MarqueeType.System);
            if (m_MarqueeInfo == null)
            {
                m_objMarquee.SetActive(false);
                m_txtMarquee.gameObject.SetActive(false);
                // Besides hiding its own nodes, the view tells the model that nothing is left to
                // show.
                MarqueeModel.Instance.HideMarqueeView();
            }
            else
            {
                ShowMarqueeInfo();
            }
        }

        private void ShowMarqueeInfo()
        {
            if (m_bIsPlaying)
            {
                return;
            }

            if (!string.IsNullOrEmpty(m_MarqueeInfo.m_Content))
            {
                m_bIsPlaying = true;
                // The text starts half the padded width to the right of its parent's origin.
                m_rectTxtMarquee.localPosition = new Vector2(nWidth * 0.5f, 0);
                m_txtMarquee.gameObject.SetActive(true);
                m_txtMarquee.text = m_MarqueeInfo.m_Content;
                float textLength = m_txtMarquee.preferredWidth;
                m_objMarquee.SetActive(true);

                float moveWidth = nWidth * 0.5f + m_txtMarquee.preferredWidth;
                // The duration equals distance/100, so the speed is 100 units per second. For
                // example, a mask of 600 gives nWidth 660; with 300 of text, moveWidth is 630 and
                // the text travels from 330 to -630 (960 units) in 9.6 s.
                m_rectTxtMarquee.DOLocalMoveX(moveWidth * (-1), (nWidth + textLength) * 0.01f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_rectTxtMarquee.DOLocalMoveX(moveWidth * (-1) - 1, 2f).OnComplete(() =>
                    {
                        FinishMarquee();
                    });
                });
            }
        }

        private void FinishMarquee()
        {
            MarqueeModel.Instance.FinishMarquee(m_MarqueeInfo, MarqueeType.System);
            m_bIsPlaying = false;
            ParseNextMsg();
        }

        /// <summary>
        /// Goes through ShowWindowManager only if some instance has run OnStart.
        /// </summary>
        public static void Release()
        {
		    if (m_kWindowBase != null)
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MarqueeView);
            }
		}
    }
}
