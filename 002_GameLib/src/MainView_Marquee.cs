/*
 * Plays player-type marquee messages one at a time in a strip of the main view. Each message comes
 * from MarqueeModel and is scrolled right to left with a linear DOTween move, then reported
 * finished so the next one is fetched. m_bIsPlaying stops a second scroll from starting while one
 * runs, and the global Marquee_Update event restarts the loop only when the strip is idle. When
 * the model returns null, the strip is hidden.
 */
using DG.Tweening;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
	public class MainView_Marquee : MonoSwitch
	{
		private GameObject m_objMarquee;
		private Text m_txtMarquee;
		private RectTransform m_rectTxtMarquee;
		private RectTransform m_rectMask;	

		private bool m_bIsPlaying;
		private MarqueeInfo	m_MarqueeInfo;
		/// <summary>
		/// Mask width, read once in OnStart. It sets both the start x and the travel distance.
		/// </summary>
		private float nWidth;
		
		protected override void OnStart()
		{
			base.OnStart();          
            m_objMarquee = UIUtils.GetChild(gameObject, "Info");
			m_txtMarquee = UIUtils.GetChild<Text>(m_objMarquee, "Mask/Text");
			m_txtMarquee.color = new Color(255f, 255f, 255f);
			m_rectTxtMarquee = m_txtMarquee.GetComponent<RectTransform>();

			m_rectMask = UIUtils.GetChild(m_objMarquee, "Mask").GetComponent<RectTransform>();
			
			// Read before ParseNextMsg, because ShowMarqueeInfo needs it.
			nWidth = m_rectMask.sizeDelta.x;
			AppMain.Instance.GlobalEvent.AddEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);
			ParseNextMsg();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			AppMain.Instance.GlobalEvent.RemoveEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);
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
			m_MarqueeInfo = MarqueeModel.Instance.GetMarquee(MarqueeType.Player);
			if (m_MarqueeInfo == null)
			{
				m_objMarquee.SetActive(false);
                m_txtMarquee.gameObject.SetActive(false);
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
            
			// Empty content is finished at once so the next queued message is fetched.
			if (!string.IsNullOrEmpty(m_MarqueeInfo.m_Content))
			{
				m_bIsPlaying = true;
				m_rectTxtMarquee.anchoredPosition = new Vector2(nWidth, -4.5f);
                m_txtMarquee.gameObject.SetActive(true);
              	m_txtMarquee.text = m_MarqueeInfo.m_Content;
                float textLength = m_txtMarquee.preferredWidth;
				
                m_objMarquee.SetActive(true);

				// Travel is half the mask width plus the text width, and the duration is that
				// distance divided by 100. For example, a 600 mask and 400 text give a move of 700
				// over 7 s. The following 1-unit move over 2 s holds the text nearly still before
				// FinishMarquee.
				float moveWidth = nWidth * 0.5f + m_txtMarquee.preferredWidth;
				m_rectTxtMarquee.DOLocalMoveX(moveWidth * (-1), moveWidth * 0.01f).SetEase(Ease.Linear).OnComplete(() =>
				{
					m_rectTxtMarquee.DOLocalMoveX(moveWidth * (-1) - 1, 2f).OnComplete(() =>
					{
						FinishMarquee();
					});
				});
			}
			else
			{
				FinishMarquee();
			}
		}

		private void FinishMarquee()
		{
			// The model is told first, then the flag is cleared, then the next message is fetched.
			// Fetching while the flag is still set would make ShowMarqueeInfo return early.
			MarqueeModel.Instance.FinishMarquee(m_MarqueeInfo, MarqueeType.Player);
			m_bIsPlaying = false;
			ParseNextMsg();
		}       
	}
}
