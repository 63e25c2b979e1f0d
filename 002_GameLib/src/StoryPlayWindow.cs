/*
 * Plays a talk step's dialogue by parsing each configured row into a StoryDialogueSample and
 * showing the lines one at a time in one StoryTalkItem, which is loaded on first use and then
 * reused. A click on the next button either cuts short the line being typed or moves on, and the
 * finish callback runs once, after the last line. Captions are loaded one after another, each
 * starting the next when its CamptionCtrl reports it is done. Instance points to the live window
 * from OnAwake until that window is destroyed.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// The window over a playing story: the dialogue lines of talk steps, one bubble a line, the
    /// next line on a click; the captions; and a cover that fades the screen.
    /// </summary>
    public class StoryPlayWindow : AorWindowBase
    {
        public static StoryPlayWindow Instance { get; private set; }

        private const string TALK_ITEM_PATH = "TSUprefabs/StoryPlayWindow/StoryTalkItem";
        private const string TALK_BG_PATH = "TSUprefabs/StoryPlayWindow/TalkBg";
        private const string CAMPTION_PATH = "TSUprefabs/StoryPlayWindow/CamptionItem";

        /// <summary>
        /// True when the story is played in the story editor.
        /// </summary>
        public bool IsEidtor;

        public AorImage ScreenCover { get; private set; }

        private Transform m_TalkRoot;
        private Transform m_CamptionRoot;
        private AorButton m_NextBtn;
        private List<StoryDialogueSample> m_Dialogues = new List<StoryDialogueSample>();
        private int m_DialogueIndex;
        private StoryTalkItem m_TalkItem;
        private bool m_IsPrinting;
        private CallBack m_TalkFinish;

        public override void OnAwake()
        {
            base.OnAwake();
            Instance = this;
            m_TalkRoot = transform.Find("TalkRoot");
            m_CamptionRoot = transform.Find("CamptionRoot");
            ScreenCover = transform.Find("ScreenCover").GetComponent<AorImage>();
            // The cover starts hidden; callers show and fade it through ScreenCover.
            ScreenCover.gameObject.SetActive(false);
            m_NextBtn = transform.Find("NextBtn").GetComponent<AorButton>();
            m_NextBtn.onClick.AddListener(OnNextClick);
        }

        /// <summary>
        /// Shows the dialogue lines of the talk step (StoryDataConfig rows); finishCall runs after
        /// the last line is clicked away.
        /// </summary>
        public void InitTalkStory(TalkStorySample sample, CallBack finishCall)
        {
            m_Dialogues.Clear();
            int[] sids = sample.DialogSids;
            for (int i = 0; i < sids.Length; i++)
            {
                StoryDataConfig config = ConfigManager.Instance.GetConfigFromDic<StoryDataConfig>(sids[i]);
                if (config != null)
                {
                    StoryDialogueSample dialogue = new StoryDialogueSample();
                    dialogue.Parse(config.id, config.Value);
                    m_Dialogues.Add(dialogue);
                }
            }
            m_DialogueIndex = -1;
            m_TalkFinish = finishCall;
            if (m_TalkItem == null)
            {
                // The bubble loads asynchronously. The early return makes the first line wait for
                // the load. `this == null` is true once the window is destroyed, because Unity
                // overloads equality, and then the loaded object is left unparented.
                ResourceTool.CreatObj(TALK_ITEM_PATH, obj =>
                {
                    if (this == null || obj == null)
                    {
                        return;
                    }
                    obj.transform.SetParent(m_TalkRoot, false);
                    m_TalkItem = obj.GetComponent<StoryTalkItem>() ?? obj.AddComponent<StoryTalkItem>();
                    NextDialogue();
                });
                return;
            }
            NextDialogue();
        }

        /// <summary>
        /// Gives a new background of a dialogue bubble.
        /// </summary>
        public void SetTalkBg(CallBack<GameObject> callBack)
        {
            ResourceTool.CreatObj(TALK_BG_PATH, obj =>
            {
                if (obj != null)
                {
                    callBack(obj);
                }
            });
        }

        private void OnNextClick()
        {
            // A null callback means no talk is running (never started or already finished), so
            // stray clicks do nothing.
            if (m_TalkFinish == null)
            {
                return;
            }
            // The flag is cleared only by the callback given to InitContent. While a line is still
            // typing, a click only stops the printing, and a later click advances.
            if (m_IsPrinting)
            {
                m_TalkItem.StopPrinting();
                return;
            }
            NextDialogue();
        }

        private void NextDialogue()
        {
            m_DialogueIndex++;
            if (m_DialogueIndex >= m_Dialogues.Count)
            {
                m_TalkItem.Hide();
                // The callback is cleared before it is called. A click during or after it then
                // does nothing, and an InitTalkStory started from inside it keeps its own new
                // callback.
                CallBack finish = m_TalkFinish;
                m_TalkFinish = null;
                if (finish != null)
                {
                    finish();
                }
                return;
            }
            StoryDialogueSample dialogue = m_Dialogues[m_DialogueIndex];
            m_IsPrinting = true;
            // The third argument is true only when loction is 0.
            m_TalkItem.InitContent(dialogue.GetName, dialogue.dialogue, dialogue.loction == 0, () => m_IsPrinting = false, null);
        }

        /// <summary>
        /// Shows the captions from index on, each when the one before has shown; finishCall runs
        /// after the last.
        /// </summary>
        public void ShowCamptions(List<CamptionConfig> camptions, int index, CallBack finishCall)
        {
            // An index at or past the end calls finishCall at once, so an empty list finishes
            // straight away; finishCall must not be null.
            if (index >= camptions.Count)
            {
                finishCall();
                return;
            }
            ResourceTool.CreatObj(CAMPTION_PATH, obj =>
            {
                if (this == null || obj == null)
                {
                    return;
                }
                obj.transform.SetParent(m_CamptionRoot, false);
                CamptionCtrl ctrl = obj.GetComponent<CamptionCtrl>() ?? obj.AddComponent<CamptionCtrl>();
                // The done callback of each caption recurses with index + 1, so the captions chain
                // in list order. Their objects stay under CamptionRoot until ClearCamptions.
                ctrl.Init(camptions[index], () => ShowCamptions(camptions, index + 1, finishCall));
            });
        }

        public void ClearCamptions()
        {
            for (int i = m_CamptionRoot.childCount - 1; i >= 0; i--)
            {
                // Destroy takes effect at the end of the frame, so the children are still there
                // until then.
                Destroy(m_CamptionRoot.GetChild(i).gameObject);
            }
        }

        protected override void OnDestroy()
        {
            // Only clears Instance if it still points here, so a window created later is not
            // unset.
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }
    }
}
