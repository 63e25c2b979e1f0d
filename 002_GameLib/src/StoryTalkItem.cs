/*
 * Shows one story dialogue line that grows into place, types its text out and fades away.
 * InitContent clears the texts, stores the name, content and callbacks, and picks the left or
 * right root by the location flag. PlayShow then tweens the row height open, shows both background
 * roots and, after a timer, calls ContentShow. ContentShow fires the start callback and types the
 * text with a linear DOTween, firing the finish callback at the end. StopPrinting jumps typing to
 * its end, and PlayHide fades the CanvasGroup before calling Hide, which resets the row and
 * cancels the pending timer and tween. OnAwake must run first, because every other method uses the
 * children it looks up by name.
 */
using DG.Tweening;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class StoryTalkItem : MonoSwitch
    {
        private CanvasGroup m_MainGroup;
        private GameObject m_RightRoot;
        private GameObject m_LeftRoot;
        private LayoutElement m_MainLayoutElement;

        private Transform m_RightBG_Root;
        private AorText m_Name_Right;
        private AorText m_Content_Right;
        private LayoutElement m_Right_Element;

        private Transform m_LeftBG_Root;
        private AorText m_Name_Left;
        private AorText m_Content_Left;
        private LayoutElement m_Left_Element;

        /// <summary>
        /// Preferred height that PlayShow tweens the row to, starting from 0.
        /// </summary>
        public const float CONTENT_HEIGHT = 168;

        /// <summary>
        /// True uses the left root and left texts; false uses the right ones.
        /// </summary>
        private bool m_Loction;
        private GameObject m_RightBG;
        private GameObject m_LeftBg;

        /// <summary>
        /// Typing tween from ContentShow; Hide kills it and sets it to null.
        /// </summary>
        private Tween m_Printing;

        private string m_Name;
        private string m_Content;
        private CallBack m_FinishCall;
        private CallBack m_StartContentCall;

        /// <summary>
        /// ContentShow sets this to 0.013 before each use, so a value assigned from outside never
        /// reaches the typing duration.
        /// </summary>
        public float PRINTING_TIME = 0.005f;
        public float ITEM_APPEAR_TIME = 0.3f;

        /// <summary>
        /// Set while the typing tween runs; cleared when it completes or in Hide.
        /// </summary>
        bool m_IsPrinying = false;
        /// <summary>
        /// A missing RightRoot, LeftRoot, Name or Content child throws here when its gameObject or
        /// component is read. Both sides start hidden.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_RightRoot = transform.Find("RightRoot").gameObject;
            m_LeftRoot = transform.Find("LeftRoot").gameObject;
            m_MainGroup = transform.GetComponent<CanvasGroup>();
            m_MainLayoutElement = transform.GetComponent<LayoutElement>();

            var tempTranform = m_RightRoot.transform;
            m_RightBG_Root = tempTranform.Find("bg");
            m_Name_Right = tempTranform.Find("Name").GetComponent<AorText>();
            m_Content_Right = tempTranform.Find("Content").GetComponent<AorText>();
            m_Right_Element = m_Content_Right.GetComponent<LayoutElement>();

            tempTranform = m_LeftRoot.transform;
            m_LeftBG_Root = tempTranform.Find("bg");
            m_Name_Left = tempTranform.Find("Name").GetComponent<AorText>();
            m_Content_Left = tempTranform.Find("Content").GetComponent<AorText>();
            m_Left_Element = m_Content_Left.GetComponent<LayoutElement>();
            m_RightRoot.SetActive(false);
            m_LeftRoot.SetActive(false);
        }
        protected override void OnStart()
        {
            base.OnStart();
            SetBg();
        }

        /// <summary>
        /// Asks StoryPlayWindow for one background per side. Each callback parents its object under
        /// that side's bg root, keeping local position and scale, then hides the root until
        /// PlayShow finishes. A side is requested again on each call while its field is still null,
        /// for example before its callback has run.
        /// </summary>
        void SetBg()
        {
            if (m_RightBG == null)
            {
                StoryPlayWindow.Instance.SetTalkBg((obj) => {
                    obj.transform.SetParent(m_RightBG_Root.transform, false);
                    m_RightBG = obj;
                    m_RightBG.SetActive(true);
                    m_RightBG_Root.gameObject.SetActive(false);
                });
            }
            if (m_LeftBg == null)
            {
                StoryPlayWindow.Instance.SetTalkBg((obj) => {
                    obj.transform.SetParent(m_LeftBG_Root.transform, false);
                    m_LeftBg = obj;
                    m_LeftBg.SetActive(true);
                    m_LeftBG_Root.gameObject.SetActive(false);
                });
            }

        }


        /// <summary>
        /// 初始化显示对话
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="content">内容</param>
        /// <param name="loction">显示位置</param>
        /// <param name="finishCall">打印完内容回调</param>
        public void InitContent(string name,string content,bool loction,CallBack finishCall ,CallBack startCall)
        {
            // Clear also drops the start callback, so it must run before the new one is stored.
            Clear();
            m_StartContentCall = startCall;
           
            m_MainGroup.alpha = 1;
            this.gameObject.SetActive(true);
            m_Name = name;
            m_Content = content;
            m_FinishCall = finishCall;

            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }
            SetBg();
            m_Loction = loction;
            PlayShow(m_Loction ? m_LeftRoot : m_RightRoot);            
        }

        /// <summary>
        /// 打印内容
        /// </summary>
        void ContentShow()
        {
            m_StartContentCall?.Invoke();

            AorText show_Content = null;

            if (m_Loction)
            {
                m_Name_Left.text = m_Name;
                show_Content = m_Content_Left;
            }
            else
            {
                m_Name_Right.text = m_Name;
                show_Content = m_Content_Right;
            }
 
            m_IsPrinying = true;
            PRINTING_TIME = 0.013f;
            // The duration scales with length: 100 characters take 100 × 0.013 = 1.3 s.
            m_Printing = show_Content.DOText(m_Content, m_Content.Length * PRINTING_TIME).SetEase(Ease.Linear);
            // Also runs when StopPrinting forces completion, so the finish callback fires either
            // way.
            m_Printing.OnComplete(() =>
            {
                m_IsPrinying = false;
                m_FinishCall?.Invoke();
            });
        }

        /// <summary>
        /// 立即完成文本打印
        /// </summary>
        public void StopPrinting()
        {
            // Acts only while typing; Complete(true) writes the full text and runs the OnComplete
            // handler.
            if (m_IsPrinying && m_Printing != null)
            {
                m_Printing.Complete(true);
            }
        }

        /// <summary>
        /// 出现效果
        /// </summary>
        void PlayShow(GameObject group)
        {
            // Only the chosen side's content gets font size 22.
            group.SetActive(true);
            // Delay between the end of the height tween and the start of typing.
            float timer = 0.4f;
            float height = 0;

            if (m_Loction)
            {
                m_Content_Left.fontSize = 22;
            }
            else
            {
                m_Content_Right.fontSize = 22;
            }

            // With the defaults, the row reaches 168 after 0.3 s, and typing starts 0.4 s later,
            // about 0.7 s after InitContent.
            DOTween.To(() => height, p =>
            {
                m_MainLayoutElement.preferredHeight = p;
            }, CONTENT_HEIGHT, ITEM_APPEAR_TIME).OnComplete(() =>
            {
                m_RightBG_Root.gameObject.SetActive(true);
                m_LeftBG_Root.gameObject.SetActive(true);
                // Hide passes an equal delegate, with the same target and method, to RemoveTimer
                // to cancel this pending call.
                TimerManager.AddTimer(timer, new Action(ContentShow));
            });
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public void Hide()
        {
            // Returns early if the object was destroyed, since Unity's == treats it as null, or if
            // OnAwake never set RightRoot.
            if (this.gameObject == null || m_RightRoot == null)
            {
                return;
            }
            this.gameObject.SetActive(false);
            m_RightRoot.SetActive(false);
            m_RightBG_Root.gameObject.SetActive(false);
            m_LeftRoot.SetActive(false);
            m_LeftBG_Root.gameObject.SetActive(false);
            m_MainLayoutElement.preferredHeight = 0;

            // Cancels a ContentShow still waiting, so a hidden row does not start typing.
            TimerManager.RemoveTimer(new Action(ContentShow));
            if (m_Printing != null)
            {
                // Kill, unlike Complete, skips OnComplete, so the finish callback does not fire
                // here.
                m_Printing.Kill();
                m_Printing = null;
            }
            m_IsPrinying = false;
        }

        /// <summary>
        /// 退场效果
        /// </summary>
        public void PlayHide(CallBack finishCall)
        {
            // Fades from full opacity to 0 over 0.4 s; Hide and the caller's callback run only
            // after the fade ends.
            m_MainGroup.alpha = 1;
            DOTween.To(() => m_MainGroup.alpha, p => {
                m_MainGroup.alpha = p;
            }, 0, 0.4f).OnComplete(() =>
            {
                m_MainGroup.alpha = 0;
                Hide();
                finishCall?.Invoke();
            });
        }

        /// <summary>
        /// 清数据
        /// </summary>
        public void Clear()
        {
            // Empties the texts on both sides so old text does not show before the next line types
            // out.
            m_Name_Left.text = "";
            m_Name_Right.text = "";
            m_Content_Left.text = "";
            m_Content_Right.text = "";
            m_StartContentCall = null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops a typing tween and a pending ContentShow timer when the component is
            // destroyed.
            Hide();
        }

    }
}
