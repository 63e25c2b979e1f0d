/*
 * Plays a window's open animation when it starts. It can scale the window's RectTransform up from
 * zero and fade a background image's alpha, with type, duration and easing set per direction in
 * the inspector. At start, a background that is a direct child of this window is moved to the
 * window's parent at the window's sibling index, so it is drawn behind the window and is not
 * scaled with it. OnDestroy then destroys that background, because it no longer goes away with the
 * window. DoUITweener also has a close path that scales to zero and fades out.
 */
using DG.Tweening;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
    //处理界面动画播放
    public class UIAnimator : MonoSwitch
    {
        public enum Type
        {
            none = 0,
            zoom = 1,
        }
        [SerializeField, Tooltip("背景节点渐出 0 为关闭")]
        private float fadeBackgroundTime = 0.5f;
        [SerializeField, Tooltip("背景节点")]
        private GameObject background;
        [SerializeField, Tooltip("不参与动画的节点")]
        private GameObject excludeNode;
        [SerializeField, Tooltip("背景节点渐出延迟")]
        private float fadeBackgroundDelayIn;
        [SerializeField, Tooltip("打开动画方式")]
        private Type OnShowType;
        [SerializeField, Tooltip("打开动画的持续时间")]
        private float OnShowTime = 0.5f;
        [SerializeField, Tooltip("打开动画的持续时间")]
        private Ease OnShowEase = Ease.Linear;

        [SerializeField, Tooltip("关闭动画方式")]
        private Type OnCloseType;
        [SerializeField, Tooltip("关闭动画的持续时间")]
        private float OnCloseTime = 0.5f;
        [SerializeField, Tooltip("关闭动画的持续时间")]
        private Ease OnCloseEase = Ease.Linear;

        private RectTransform rt;

        protected override void OnStart()
        {
            base.OnStart();
            rt = GetComponent<RectTransform>();
            if (background != null)
            {
                // Only a direct child is moved, so a background that already sits elsewhere stays
                // where it is.
                if (background.transform.parent == transform)
                {
                    background.transform.SetParent(transform.parent, false);
                    background.transform.SetSiblingIndex(transform.GetSiblingIndex());
                }
            }
            DoUITweener(true);
        }
        void DoUITweener(bool inOrOut)
        {
            // With type none, no scale tween runs, but the background fade still does.
            Type type = inOrOut ? OnShowType : OnCloseType;
            if (type == Type.zoom)
            {
                DoScaleTween(inOrOut);
            }
            DoFadeBackground(inOrOut);
        }
        void DoScaleTween(bool inOrOut)
        {
            Tweener rs;
            float time = inOrOut ? OnShowTime : OnCloseTime;
            Ease ease = inOrOut ? OnShowEase : OnCloseEase;
            if (inOrOut)
            {
                // Scale starts at 0 on x and y, with z kept at 1, and tweens evenly to 1 over
                // OnShowTime.
                rt.localScale = new Vector3(0f, 0f, 1f);
                rs = rt.DOScale(1f, time).SetEase(ease);
            }
            else
            {
                rt.localScale = new Vector3(1f, 1f, 1f);
                rs = rt.DOScale(0f, time).SetEase(ease);
            }
            if (excludeNode == null)
            {
                return;
            }
            // The excluded node is hidden during the tween. On open it is shown again, and
            // WindowUIAnimatiorFinish is sent with the object's name, only when the tween
            // completes. Without an excludeNode, no finish event is sent.
            excludeNode.SetActive(false);
            if (inOrOut)
            {
                rs.OnComplete(() =>
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.WindowUIAnimatiorFinish, gameObject.name);
                    excludeNode.SetActive(true);
                });
            }
        }

        void DoFadeBackground(bool inOrOut)
        {
            if (background && fadeBackgroundTime > 0)
            {
                // Image is tried first, then RawImage; if neither is found, nothing fades.
                MaskableGraphic image = background.GetComponent<Image>();
                if (image == null)
                {
                    image = background.GetComponent<RawImage>();
                }
                if (image == null)
                {
                    return;
                }
                if (inOrOut)
                {
                    // The alpha set in the editor is the fade target. It is set to zero, then
                    // faded back after fadeBackgroundDelayIn seconds; e.g. alpha 0.6 goes from 0
                    // to 0.6 over 0.5 s.
                    Color color = image.color;
                    image.color = new Color(color.r, color.g, color.b, 0);
                    image.DOFade(color.a, fadeBackgroundTime).SetDelay(fadeBackgroundDelayIn);
                }
                else
                {
                    image.DOFade(0, fadeBackgroundTime);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (background != null)
            {
                // A background still under this object is destroyed with it; only one that sits
                // elsewhere is destroyed here.
                if (background.transform.parent != transform)
                {
                    Destroy(background);
                }
            }
        }
    }
}
