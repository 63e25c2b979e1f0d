/*
 * Full-screen guide dialogue that pages through localized text with a typewriter effect over an
 * optional background image. OnStart reads its start args from ShowWindowManager, where the first
 * element picks the window type: type 1 sets nothing up, type 3 shows a fixed config after a
 * delay, and other types build the pages from a GuideAsideAction. The next and close buttons first
 * finish the current typing and then advance a page; skipping, or advancing past the last page,
 * closes the window. OnDestroy then runs the stored completion callback, cancels pending timers
 * and frees the video render texture.
 */
using DG.Tweening;
using HonorCore.Time;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.Video;
using HonorFore.App;
namespace GameLib
{
    public class GuideAsideWindow : AorWindowBase
    {
        public const int CONST_WINDOW_TYPE_1 = 1;
        public const int CONST_WINDOW_TYPE_2 = 2;
        public const int CONST_WINDOW_TYPE_3 = 3;
        /// <summary>
        /// Stays at 2 only until OnStart overwrites it from the first start argument.
        /// </summary>
        private int m_WindowType = 2;
        private AorRawImage m_Bg;
        private AorRawImage m_VideoImage;
        private VideoPlayer m_VideoPlayer;
        private AudioSource m_AudioSource;
        private CanvasGroup m_TalkPanelGroup;
        private AorText m_Label;
        private AorButton m_SkipBtn;
        private AorButton m_NextBtn;

        private AorButton m_CloseBtn;

        private HonorCore.Misc.CallBack m_OnCompelete;

        private GuideAsideAction m_Action;
        private GuideAsideParam m_Param;

        /// <summary>
        /// Seconds per character: a 40-character page types out over 40 * 0.013 = 0.52 s.
        /// </summary>
        public float PRINTING_TIME = 0.013f;
        private int m_Index;

        private Tween m_Printing;
        VideoClip m_VideoClip;
        RenderTexture m_RenderTex;

        public static GuideAsideWindow Instance
        {
            get { return m_Instance; }
        }

        static GuideAsideWindow m_Instance;
        public override void OnAwake()
        {
            base.OnAwake();
            // Set on every awake, so Instance refers to the most recently awakened window.
            m_Instance = this;
            m_Bg = transform.Find("root/bg").GetComponent<AorRawImage>();
            m_TalkPanelGroup = transform.Find("root/talkPanel").GetComponent<CanvasGroup>();
            m_Label = transform.Find("root/talkPanel/label").GetComponent<AorText>();
            m_SkipBtn = transform.Find("root/skipBtn").GetComponent<AorButton>();
            m_VideoImage = transform.Find("root/movieImage").GetComponent<AorRawImage>();
            m_VideoPlayer = transform.Find("root/movieImage").GetComponent<VideoPlayer>();
            m_AudioSource = transform.Find("root/movieImage").GetComponent<AudioSource>();

            m_NextBtn = transform.Find("root/talkPanel/nextButton").GetComponent<AorButton>();
            m_CloseBtn = transform.Find("root/closeBtn").GetComponent < AorButton >();

            // Audio is routed to the AudioSource before any Prepare call; once preparation
            // finishes, Prepared starts playback.
            m_VideoPlayer.source = VideoSource.VideoClip;
            m_VideoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;//音频输出到AudioSource
            m_VideoPlayer.EnableAudioTrack(0, true);//启用音频
            m_VideoPlayer.SetTargetAudioSource(0, m_AudioSource);//音频轨数与AudioSource相关联
            m_VideoPlayer.prepareCompleted += Prepared;
            m_SkipBtn.onClick.AddListener(ComPelete);
            m_NextBtn.onClick.AddListener(NextCoro);
            // The close button advances like the next button instead of closing directly, so it
            // only closes after the last page.
            m_CloseBtn.onClick.AddListener(NextCoro);  
        }
        protected override void OnStart()
        {
            base.OnStart();
            var p = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.GuideAsideWindow);
            // The first start argument must be a boxed int; the unboxing cast throws on any other
            // type.
            m_WindowType = (int)p[0];
            switch (m_WindowType)
            {
                case CONST_WINDOW_TYPE_1:
                    break;
                case CONST_WINDOW_TYPE_3:
                    // Type 3 expects the callback at p[1], while other types expect the action at
                    // p[1] and the callback at p[2].
                    m_OnCompelete = (HonorCore.Misc.CallBack)p[1];
                    ShowCityFighting();
                    break;
                default:
                    m_Action = p[1] as GuideAsideAction;
                    m_OnCompelete = (HonorCore.Misc.CallBack)p[2];
                    m_Param = new GuideAsideParam(m_Action.Config.Param);
                    ShowContent();
                    break;
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The callback runs on destroy, so it fires whether the window closed through skip or
            // after the last page.
            if (m_OnCompelete != null)
            {
                m_OnCompelete.Invoke();
            }
            // Removing both timers keeps a ShowContent queued by ShowCityFighting, or a queued
            // NextCoro, from firing after the window is gone.
            TimerManager.RemoveTimer(NextCoro);
            TimerManager.RemoveTimer(ShowContent);
            ReleaseRenderTexture();
        }
        void test() {
            InitRenderTexture();
            m_VideoClip = Resources.Load<VideoClip>("TSUprefabs/GuideAsideWindow/boomclap");
            m_VideoPlayer.gameObject.SetActive(true);
            m_VideoPlayer.clip = m_VideoClip;
            m_VideoPlayer.Prepare();
        }
        private void InitRenderTexture()
        {
            // Hands back any earlier temporary texture before taking a new one, so repeated calls
            // hold at most one.
            ReleaseRenderTexture();
            m_RenderTex = RenderTexture.GetTemporary(1280, 720, 24, RenderTextureFormat.ARGB32);
            m_VideoPlayer.targetTexture = m_RenderTex;
        }

        //释放RenderTexture
        private void ReleaseRenderTexture()
        {
            // The player is detached first so it stops rendering into a texture that is about to
            // be released.
            m_VideoPlayer.targetTexture = null;
            if (m_RenderTex != null)
            {
                RenderTexture.ReleaseTemporary(m_RenderTex);
                m_RenderTex = null;
            }
        }
        void Prepared(VideoPlayer vPlayer)
        {
            // Shows the prepared frame texture at full alpha before playback starts.
            m_VideoImage.texture = m_VideoPlayer.texture;
            m_VideoImage.Alpha = 1;
            m_VideoPlayer.Play();
        }
        /// <summary>
        /// Hides the talk panel and background, loads the page table from a fixed config entry, and
        /// only shows the first page after a 6 second timer.
        /// </summary>
        void ShowCityFighting()
        {
            m_TalkPanelGroup.gameObject.SetActive(false);
            MapViewController.Instance.InitDummyMapData();
            m_Param = new GuideAsideParam(HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<GuideActionConfig>(411L).Param);
            m_Bg.gameObject.SetActive(false);
            TimerManager.AddTimer(6f, ShowContent);
        }

        void ShowContent()
        {
            m_CloseBtn.gameObject.SetActive(true);
            m_TalkPanelGroup.gameObject.SetActive(true);
            var path = m_Param.GetBgPath(m_Index);
            // An empty path clears the image and uses a flat colour instead of a picture.
            if (string.IsNullOrEmpty(path))
            {
                m_Bg.LoadImage(null);
                m_Bg.color = new Color(0.16078431372549019f, 0.16078431372549019f, 0.16078431372549019f);
            }
            else
            {
                m_Bg.LoadImage(path);
                if (m_Param.BgWH != null && m_Param.BgWH.Length > 0)
                {
                    // BgWH[0] sets the width and BgWH[1] the height of the background.
                    m_Bg.rectTransform.sizeDelta = new Vector2(m_Param.BgWH[0], m_Param.BgWH[1]);
                }
                m_Bg.color = new Color(1, 1, 1, m_Param.GetBgAlpha(m_Index));
            }
            // The label is cleared and m_IsPrinting set before the tween starts; the tween's
            // OnComplete clears the flag again.
            m_Label.text = "";
            m_IsPrinting = true;
            m_Printing = m_Label.DOText(m_Param.Content[m_Index], m_Param.Content[m_Index].Length * PRINTING_TIME).SetEase(Ease.Linear);
            m_Printing.OnComplete(() =>
            {
                m_IsPrinting = false;
            });
        }

        bool m_IsPrinting;
        void NextCoro()
        {
            // The first press jumps the typing to its end, which fires OnComplete and clears
            // m_IsPrinting; only a second press moves to the next page.
            if (m_IsPrinting)
            {
                m_Printing.Complete();
                return;
            }

            m_Index++;

            // Past the last page the window closes, which runs the completion callback through
            // OnDestroy.
            if (m_Index >= m_Param.Content.Length)
            {
                ComPelete();
                return;
            }
            else
            {
                ShowContent();
                return;
            }
        }
        void ComPelete()
        {
            Close();
        }
    }
}
