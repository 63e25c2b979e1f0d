/*
 * Shows one line of story dialogue, with the speaker's name on the left or the right. OnAwake
 * caches the parts and moves the background root down by its own height. Init activates the panel,
 * sets the name on the chosen side, stores the start and finish callbacks and calls PlayShow.
 * PlayShow slides the background up when it is not in place, and either fades the content in with
 * the callbacks at tween start and end or shows it at once and fires both. PlayAllHide deactivates
 * the panel and restores the lowered position so the next PlayShow slides again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HonorFore.App;
namespace GameLib
{
    public class StoryPlayTalkPanel : HonorFore.App.MonoSwitch
    {
       
        /// <summary>
        /// At y = 0 when shown and at minus its height when hidden; PlayShow treats any nonzero y
        /// as hidden.
        /// </summary>
        private RectTransform m_AniBgRoot;

        private RectTransform m_AniContentRoot;

        private CanvasGroup    m_ContentGroup;
        private GameObject     m_LeftNameObj;
        private GameObject     m_RightNameObj;
        private AorText        m_LeftName;
        private AorText        m_RightName;
        private AorText        m_Content;

        private AorButton       m_NextBtn;

        private HonorCore.Misc.CallBack     m_StartCall;
        private HonorCore.Misc.CallBack     m_FinishCall;

        //动画
        private Tweener                     m_ShowTweener;
        /// <summary>
        /// Duration in seconds used for both the background slide and the content fade.
        /// </summary>
        float SHOW_ANIM_TIME = 0.2f;

        public override void OnAwake()
        {
            base.OnAwake();
            m_AniBgRoot             = transform.Find("bgRoot"                   ).GetComponent<RectTransform>();
            m_AniContentRoot        = transform.Find("ContentPanel"             ).GetComponent<RectTransform>();
            m_ContentGroup          = m_AniContentRoot.GetComponent<CanvasGroup>();
            m_LeftNameObj           = transform.Find("ContentPanel/LeftNamePanel").gameObject;
            m_RightNameObj          = transform.Find("ContentPanel/RightNamePanel").gameObject;
            m_LeftName              = transform.Find("ContentPanel/LeftNamePanel/value").GetComponent<AorText>();
            m_RightName             = transform.Find("ContentPanel/RightNamePanel/value").GetComponent<AorText>();
            m_Content               = transform.Find("ContentPanel/content"     ).GetComponent<AorText>();
            m_NextBtn               = transform.Find("nextButton"               ).GetComponent<AorButton>();
            // Starts below its resting place by its own height, e.g. a 300-high root sits at y =
            // -300.
            m_AniBgRoot.anchoredPosition = new Vector2(0, -m_AniBgRoot.rect.height);
        }
        /// <param name="name">角色名字</param>
        /// <param name="content">对话内容</param>
        /// <param name="isLoction">位置</param>
        public void Init(string name, string content, bool isLoction, HonorCore.Misc.CallBack startCall, HonorCore.Misc.CallBack finishCal)
        {
            gameObject.SetActive(true);
            //已经存在了
            bool isFade = false;
            // The fade runs only when the name on the chosen side changes; clearing the other
            // side's name means A left, B right, then A left again fades, because the left text is
            // empty by then.
            if (isLoction && m_LeftName.text != name)
            {
                isFade         = true;
                m_LeftName.text = name;
                m_RightName.text= "";
            }
            else if (!isLoction && m_RightName.text != name)
            {
                isFade          = true;
                m_RightName.text = name;
                m_LeftName.text = "";
            }

            // Exactly one name panel is visible after this.
            m_LeftNameObj.SetActive(isLoction);
            m_RightNameObj.SetActive(!isLoction);

            m_Content.text = content;
            // Replaces any callbacks from an earlier Init that have not fired yet.
            m_StartCall = startCall;
            m_FinishCall = finishCal;

            PlayShow(isFade);
        }

        public void PlayShow(bool isFade)
        {
            // The slide only runs from the hidden position, and the next button appears only when
            // it completes; if the root is already at 0, the button is left as it is.
            if(m_AniBgRoot.anchoredPosition.y != 0)
            {
                m_AniBgRoot.DOAnchorPosY(0f, SHOW_ANIM_TIME).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_NextBtn.gameObject.SetActive(true);
                });
            }
            if(isFade)
            {
                // Reset to transparent so the fade always runs from 0 to 1.
                m_ContentGroup.alpha = 0;
                m_ContentGroup.DOFade(1f, SHOW_ANIM_TIME).SetEase(Ease.InCubic).OnStart(() =>
                    {
                        m_StartCall?.Invoke();
                        // Cleared after invoking so each callback fires at most once per Init.
                        m_StartCall = null;
                    }).OnComplete(()=>
                    {
                        m_FinishCall?.Invoke();
                        m_FinishCall = null;
                    });
            }
            else
            {
                // Without a fade, both callbacks run at once, start before finish.
                m_ContentGroup.alpha = 1f;
                m_StartCall?.Invoke();
                m_StartCall = null;
                m_FinishCall?.Invoke();
                m_FinishCall = null;
            }
        }

        public void PlayAllHide()
        {
            // A null button means OnAwake has not run, so nothing is hidden or moved.
            if(m_NextBtn == null)
            {
                return;
            }
            gameObject.SetActive(false);
            m_NextBtn.gameObject.SetActive(false);
            // Lowered again by its height so the next PlayShow slides it in.
            m_AniBgRoot.anchoredPosition = new Vector2(0, -m_AniBgRoot.rect.height);
        }
    }
}
