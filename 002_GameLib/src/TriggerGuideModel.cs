using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// Starts and tracks the guides: the novice guide, whose step is PlayerModel.guideStep (below
    /// 5000), and the trigger guides (5000 and above), each run once and then recorded as done.
    /// </summary>
    public class TriggerGuideModel : ModelBase
    {
        private static TriggerGuideModel instance;

        public static TriggerGuideModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TriggerGuideModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The step that ends the novice guide.
        /// </summary>
        public const long NOVICE_END_STEP = 4999;

        private HashSet<long> mDidGuideIds = new HashSet<long>();
        private Dictionary<long, GuideToDo> mGuides = new Dictionary<long, GuideToDo>();
        private long mNoviceGuideId;
        private Action mOverAction;
        private bool mIsInit;

        /// <summary>
        /// The monster guide runs on the practice map.
        /// </summary>
        public bool IsMonsterGuide;

        /// <summary>
        /// The monster guide waits for the march to the practice monster.
        /// </summary>
        public bool IsWaitMarch;

        public bool IsInGuide
        {
            get { return mGuides.Count > 0; }
        }

        public bool IsNoviceEnd
        {
            get { return PlayerModel.Inst.guideStep >= NOVICE_END_STEP; }
        }

        public bool IsNoviceGuide
        {
            get { return mNoviceGuideId != 0 && mGuides.ContainsKey(mNoviceGuideId); }
        }

        /// <summary>
        /// Listens for the guide checks; calling it again changes nothing.
        /// </summary>
        public void Init()
        {
            if (mIsInit)
            {
                return;
            }
            mIsInit = true;
            Main.Inst.GlobalEvent.AddEvent(eNameUI.GuideViewCheckExcute, OnGuideViewCheck);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.TriggerGuideCheckExcute, OnTriggerGuideCheck);
        }

        public bool IsDidGuideById(long id)
        {
            return mDidGuideIds.Contains(id);
        }

        public bool IsGuidingById(long id)
        {
            return mGuides.ContainsKey(id);
        }

        /// <summary>
        /// The trigger guides the server holds as done.
        /// </summary>
        public void SetTriggerGuideSteps(ErlArray data)
        {
            mDidGuideIds.Clear();
            for (int i = 0; i < data.Value.Length; i++)
            {
                SetTriggerGuideSteps(StringUtils.Str2Long(data.Value[i].GetValueString()));
            }
        }

        public void SetTriggerGuideSteps(long id)
        {
            mDidGuideIds.Add(id);
        }

        /// <summary>
        /// Moves the running guide past its current step.
        /// </summary>
        public void SetNextById(long id)
        {
            GuideToDo guide;
            if (mGuides.TryGetValue(id, out guide))
            {
                guide.SetNext();
            }
        }

        /// <summary>
        /// Ends a running guide where it stands.
        /// </summary>
        public void CloseTriggerGuideById(long id)
        {
            GuideToDo guide;
            if (mGuides.TryGetValue(id, out guide))
            {
                guide.Compelete();
            }
        }

        public void RemoveTriggerGuideById(long id)
        {
            mGuides.Remove(id);
            if (id == mNoviceGuideId)
            {
                mNoviceGuideId = 0;
            }
        }

        /// <summary>
        /// A guide has finished: the action handed over with the novice check runs now.
        /// </summary>
        public void OnCompelete()
        {
            Action action = mOverAction;
            mOverAction = null;
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Starts the novice guide at the player's step when its conditions hold. args[0] may be an
        /// action to run once the guide ends; it runs at once when no guide starts.
        /// </summary>
        private void OnGuideViewCheck(params object[] args)
        {
            Action action = args != null && args.Length > 0 ? args[0] as Action : null;
            if (action != null)
            {
                mOverAction = action;
            }
            long step = PlayerModel.Inst.guideStep;
            if (Main.Inst.IsShowTeach && !IsInGuide && !IsNoviceEnd && StartGuide(step, true))
            {
                mNoviceGuideId = step;
                return;
            }
            if (!IsInGuide)
            {
                OnCompelete();
            }
        }

        /// <summary>
        /// Starts the trigger guide args[0] when it is not done, no guide runs, and its conditions
        /// hold.
        /// </summary>
        private void OnTriggerGuideCheck(params object[] args)
        {
            long id = (long)args[0];
            if (!Main.Inst.IsShowTeach || IsDidGuideById(id) || IsInGuide)
            {
                return;
            }
            StartGuide(id, false);
        }

        private bool StartGuide(long id, bool isNovice)
        {
            GuideStepsConfig config = ConfigManager.Instance.GetConfigFromDic<GuideStepsConfig>(id);
            if (config == null)
            {
                return false;
            }
            GuideSteps steps = new GuideSteps(config);
            steps.IsNovice = isNovice;
            if (!steps.Condition())
            {
                steps.Dispose();
                return false;
            }
            mGuides[id] = GuideToDo.Creat(steps);
            return true;
        }

        public override void Dispose()
        {
            base.Dispose();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.GuideViewCheckExcute, OnGuideViewCheck);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.TriggerGuideCheckExcute, OnTriggerGuideCheck);
            instance = null;
        }
    }
}
