/*
 * Shows a guided conversation one line at a time. OnStart reads the guide action and a completion
 * callback from the window's start arguments, parses the guide config into a GuideTalkParam and
 * starts at line zero. Each step positions a role model shown through a render-texture view, can
 * play an animation clip and start a nested guide, then types the line into the left or right
 * panel with a DOTween text tween. The shared counter index picks each line's settings and moves
 * forward when a line starts printing. A click first finishes a running tween, then advances, and
 * after the last line closes the window with the completion callback.
 */
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Misc;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// 引导对话界面
    /// </summary>
    public class TriggerGuideTalkWindow : AorWindowBase
    {
        /// <summary>
        /// Seconds per character for the typing effect: a 40-character line takes 40 * 0.01 = 0.4
        /// seconds.
        /// </summary>
        public float PRINTING_TIME = 0.01f;
        
        private Transform m_ViewRoot;
        private RenderTXView m_RenderTXView;

        //左侧
        private GameObject m_LeftRoot;
        private AorText m_LeftName;
        private AorText m_LeftValue;
        private AorButton m_LeftNextBtn;

        //右侧
        private GameObject m_RightRoot;
        private AorText m_RightName;
        private AorText m_RightValue;
        private AorButton m_RightNextBtn;

        /// <summary>
        /// Nested guide actions started by lines, kept so OnDestroy can dispose each one.
        /// </summary>
        private List<GuideAction> m_ActionList = new List<GuideAction>();

        private GuideAction m_Guide;
        private GuideTalkParam m_Param;
        private RoleModelRenderView m_RenderView;
        private CallBack m_CompeleteCall;

        /// <summary>
        /// Index of the next line to show. InitContent reads every per-line setting with it and
        /// then increments it, so after the final line starts it equals Content.Length.
        /// </summary>
        private int index = 0;
        private Tween m_Printing;
        /// <summary>
        /// True while the typing tween runs; a click then completes the tween instead of advancing.
        /// </summary>
        private bool m_IsPrinying;
        /// <summary>
        /// Set when the first line starts printing; until then a click only plays the click sound.
        /// </summary>
        private bool m_IsFinishInit;

        /// <summary>
        /// Object handed to the finish callback by the render view; later lines reuse it and only
        /// change its rotation.
        /// </summary>
        private GameObject m_Model;
        private AorImage m_Mask;

        /// <summary>
        /// True while the role model prefab loads; OnNextBtn ignores clicks then, without the click
        /// sound.
        /// </summary>
        private bool m_IsLoading;
        /// <summary>
        /// Looks up child components by fixed hierarchy paths and routes both next buttons and the
        /// root button to OnNextBtn, so a tap anywhere on the root advances the talk.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_Mask = transform.Find("Mask").GetComponent<AorImage>();
            m_ViewRoot = transform.Find("root/ViewRoot");
            m_RenderTXView = transform.Find("root/ViewRoot/Image").GetComponent<RenderTXView>();
            m_LeftRoot = transform.Find("root/leftContent").gameObject;
            m_LeftName = transform.Find("root/leftContent/name").GetComponent<AorText>();
            m_LeftValue = transform.Find("root/leftContent/value").GetComponent<AorText>();
            m_LeftNextBtn = transform.Find("root/leftContent/nextButton").GetComponent<AorButton>();
            m_RightRoot = transform.Find("root/RightContent").gameObject;
            m_RightName = transform.Find("root/RightContent/name").GetComponent<AorText>();
            m_RightValue = transform.Find("root/RightContent/value").GetComponent<AorText>();
            m_RightNextBtn = transform.Find("root/RightContent/nextButton").GetComponent<AorButton>();

            m_LeftNextBtn.onClick.AddListener(OnNextBtn);
            m_RightNextBtn.onClick.AddListener(OnNextBtn);
            transform.Find("root").GetComponent<AorButton>().onClick.AddListener(OnNextBtn);
            
        }

        protected override void OnStart()
        {
            base.OnStart();

            m_Mask.Alpha = 0;
            // The start arguments must hold the GuideAction at [0] and a CallBack at [1].
            object[] parm = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.TriggerGuideTalkWindow, null);
            m_Guide = parm[0] as GuideAction;
            m_CompeleteCall = (CallBack)parm[1];
            m_Param = new GuideTalkParam(m_Guide.Config.Param);
            Init();
        }

        private void Init()
        {
            index = 0;
            InitView(InitContent);
        }

        /// <summary>
        /// Hides both panels first. The first call loads the role model prefab asynchronously and
        /// reaches finishCall only through the render view; later calls reuse m_Model and call
        /// InitContent directly.
        /// </summary>
        private void InitView(CallBack<GameObject> finishCall)
        {
            m_RightRoot.SetActive(false);
            m_LeftRoot.SetActive(false);
            if(m_RenderView == null)
            {
                m_IsLoading = true;
                ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (obj =>
                {
                    m_IsLoading = false;
                    if (obj == null)
                    {
                        return;
                    }

                    // If the texture view is gone by the time the prefab arrives, the new instance
                    // is destroyed instead of left in the scene.
                    if (m_RenderTXView == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    // The instance sits at y = 3000 before its render view is set up with the
                    // model path, texture view, scale and the current line's rotation; InitContent
                    // treats the object passed to finishCall as the model.
                    obj.transform.position = new Vector3(0, 3000, 0);
                    obj.transform.localScale = Vector3.one;
                    m_RenderView = obj.GetComponent<RoleModelRenderView>();
                    m_RenderView.InitRoleRenderView(m_Param.ModelPath, m_RenderTXView, Vector3.zero, m_Param.ModelScale, m_Param.GetModelRotation(index), finishCall, ELoadType.Async, 35.9f);
                }), ELoadType.Async, true, null);
            }
            else
            {
                m_Model.transform.localRotation = Quaternion.Euler(m_Param.GetModelRotation(index));
                InitContent(m_Model);
            }
        }

        /// <summary>
        /// Every lookup here reads index before the post-increment in the Content access at the
        /// end, so all settings and the text belong to the same line.
        /// </summary>
        private void InitContent(GameObject obj)
        {
            m_Model = obj;
            if (m_Model != null)
            {
                // The clip plays only when the model's parent has a ModelView and the clip name is
                // non-empty; GetClipName repeats the last clip for indices past the end.
                ModelView animator = m_Model.transform.parent.GetComponent<ModelView>();
                string clipName = m_Param.GetClipName(index);
                if (animator != null && !string.IsNullOrEmpty(clipName))
                {
                    m_RenderView.PlayAnimationByClipName(clipName);
                }
            }

            m_ViewRoot.localPosition = m_Param.GetModelPos(index);

            // A positive id at this index creates and executes a nested guide action; a zero or
            // negative id, or an index beyond the id array, starts nothing.
            if (m_Param.TriggerGuideId != null
                && m_Param.TriggerGuideId.Length > index
                && m_Param.TriggerGuideId[index] > 0)
            {
                
                GuideAction guide = GuideAction.Creat(m_Param.TriggerGuideId[index]);
                guide.Execute();
                m_ActionList.Add(guide);
            }

            if(m_Param.GetIsLeft(index))
            {
                m_LeftRoot.transform.localPosition = m_Param.GetContentPos(index);
                m_LeftName.text = m_Param.TalkName;
                m_LeftValue.text = "";
                m_LeftRoot.SetActive(true);
                // With three lines, starting the third leaves index at 3, so the next click after
                // printing closes the window.
                StartShowContent(m_LeftValue, m_Param.Content[index++]);
            }
            else
            {
                m_RightRoot.transform.localPosition = m_Param.GetContentPos(index);
                m_RightName.text = m_Param.TalkName;
                m_RightValue.text = "";
                m_RightRoot.SetActive(true);
                StartShowContent(m_RightValue, m_Param.Content[index++]);
            }
        }

        /// <summary>
        /// The tween's length grows with the text; m_IsFinishInit is set here, which unlocks
        /// clicks.
        /// </summary>
        private void StartShowContent(AorText label, string content)
        {
            m_IsPrinying = true;
            m_IsFinishInit = true;
            m_Printing = label.DOText(content, content.Length * PRINTING_TIME).SetEase(Ease.Linear);
            m_Printing.OnComplete(() =>
            {
                m_IsPrinying = false;
            });
        }

        /// <summary>
        /// Complete(true) jumps the tween to its end so the whole text shows and runs its
        /// OnComplete, which clears m_IsPrinying.
        /// </summary>
        public void StopPrinting()
        {
            if(m_IsPrinying && m_Printing != null)
            {
                m_Printing.Complete(true);
            }
        }

        /// <summary>
        /// Order of checks: ignore during loading, play the sound, ignore before the first line,
        /// then either finish printing or show the next line or close.
        /// </summary>
        private void OnNextBtn()
        {
            if (m_IsLoading)
            {
                return;
            }
            GameAudioManager.Inst.PlayAudioByID(113);
            if (!m_IsFinishInit)
            {
                return;
            }
            if (m_IsPrinying)
            {
                StopPrinting();
            }
            else
            {
                if (index < m_Param.Content.Length)
                {
                    InitView(InitContent);
                }
                else
                {
                    Close(m_CompeleteCall);
                }
            }
        }

        /// <summary>
        /// Disposes every nested guide this window started and destroys the loaded role model
        /// instance.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int i = 0; i < m_ActionList.Count; i++)
            {
                m_ActionList[i].Dispose();
            }
            m_ActionList.Clear();
            if (m_RenderView != null)
            {
                Destroy(m_RenderView.gameObject);
            }
        }
    }

    /// <summary>
    /// Parses the guide's string rows in a fixed order: 0 model path, 1 model positions, 2 scale, 3
    /// rotations, 4 left/right flags, 5 content positions, 6 speaker name key, 7 line keys, then
    /// optional 8 clip names and 9 nested guide ids.
    /// </summary>
    public class GuideTalkParam
    {
        public string ModelPath;
        public Vector3[] ModelPos;
        public Vector3 ModelScale;
        public Vector3[] ModelRotation;
        public bool[] IsLeft;
        public Vector3[] ContentPos;
        public string TalkName;
        public string[] Content;
        public long[] TriggerGuideId;
        public string[] ClipNames;

        public GuideTalkParam(string[][] param)
        {
            int i = 0;
            ModelPath = param[i++][0];
            ModelPos = StringUtils.StrArray2Vector3(param[i++],',');
            ModelScale = StringUtils.Str2Vector3(param[i++][0], ',');
            ModelRotation = StringUtils.StrArray2Vector3(param[i++], ',');
            IsLeft = StringUtils.StrArray2Bool(param[i++]);
            ContentPos = StringUtils.StrArray2Vector3(param[i++], ',');
            // The speaker name and each line are passed through Lang.getLang; the other rows are
            // used as written.
            TalkName = Lang.getLang(param[i++][0]);
            Content = new string[param[i].Length];
            for (int j = 0; j < param[i].Length; j++)
            {
                Content[j] = Lang.getLang(param[i][j]);
            }

            // The rows after the lines are optional; an early return leaves ClipNames and
            // TriggerGuideId null.
            i++;
            if (i >= param.Length)
            {
                return;
            }
            if (param[i] != null && param[i].Length > 0)
            {
                ClipNames = new string[param[i].Length];
                for (int j = 0; j < param[i].Length; j++)
                {
                    ClipNames[j] = param[i][j];
                }
            }

            i++;
            if (i >= param.Length)
            {
                return;
            }

            string[] cache = param[i++];
            if (cache != null && cache.Length > 0)
            {
                TriggerGuideId = new long[cache.Length];
                for (int j = 0; j < cache.Length; j++)
                {
                    TriggerGuideId[j] = StringUtils.Str2Long(cache[j]);
                }
            }
        }

        /// <summary>
        /// Per-line getters clamp the index, so shorter arrays repeat their last entry: with two
        /// positions, index 5 returns ModelPos[1].
        /// </summary>
        public Vector3 GetModelPos(int index)
        {
            index = Mathf.Clamp(index, 0, ModelPos.Length - 1);
            return ModelPos[index];
        }

        public Vector3 GetModelRotation(int index)
        {
            index = Mathf.Clamp(index, 0, ModelRotation.Length - 1);
            return ModelRotation[index];
        }
        public Vector3 GetContentPos(int index)
        {
            index = Mathf.Clamp(index, 0, ContentPos.Length - 1);
            return ContentPos[index];
        }

        public bool GetIsLeft(int index)
        {
            index = Mathf.Clamp(index, 0, IsLeft.Length - 1);
            return IsLeft[index];
        }

        /// <summary>
        /// Returns an empty name when there are no clips, which InitContent takes as no animation.
        /// </summary>
        public string GetClipName(int index)
        {
            if(ClipNames == null || ClipNames.Length < 1)
            {
                return "";
            }
            index = Mathf.Clamp(index, 0, ClipNames.Length - 1);
            return ClipNames[index];
        }
    }
}
