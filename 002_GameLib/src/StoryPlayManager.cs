/*
 * Runs one story at a time as a chain of steps driven by completion callbacks. Play clears any
 * earlier story, looks up the step config, makes sure a scene controller exists and opens the play
 * window, whose open callback starts the first step. NextStep exits the previous step's actions,
 * then builds and enters the current step's actions. OnActionComplete counts their completions and
 * moves on once the count reaches the number of actions. Past the last step, Finish stops
 * everything and then runs the saved end callback.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Plays a story (StoryStepConfig): its steps one after another, the actions of a step
    /// (StoryDataConfig rows, made by their SampleType) all at once; a step ends when every action
    /// of it has completed. The story plays in StoryPlayWindow with a StoryPlayerCtrl for its
    /// scene.
    /// </summary>
    public class StoryPlayManager
    {
        private static StoryPlayManager instance;

        public static StoryPlayManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StoryPlayManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Non-null exactly while a story plays; IsPlaying reads it, and NextStep halts when Stop
        /// has cleared it.
        /// </summary>
        private StoryStepConfig mStory;
        private int mStepIndex;
        private List<StoryAction> mActions = new List<StoryAction>();
        private int mCompleteCount;
        private CallBack mEndCall;

        public bool IsPlaying
        {
            get { return mStory != null; }
        }

        /// <summary>
        /// Plays the story; a story still playing is ended first (without its end callback).
        /// </summary>
        public void Play(long storyStepSid, CallBack startCall, CallBack endCall)
        {
            // Stopping first nulls the old end callback, so that callback never runs. It also
            // removes the old scene and window.
            Stop();
            mStory = ConfigManager.Instance.GetConfigFromDic<StoryStepConfig>(storyStepSid);
            if (mStory == null)
            {
                // A story id with no config still runs endCall, so the caller is not left waiting;
                // mStory stays null.
                if (endCall != null)
                {
                    endCall();
                }
                return;
            }
            mEndCall = endCall;
            // Starts at -1 so that the first NextStep increments it to step 0.
            mStepIndex = -1;
            // The controller is only created when none exists; its OnAwake sets Instance and
            // builds the story root and camera.
            if (StoryPlayerCtrl.Instance == null)
            {
                new GameObject("StoryPlayerCtrl").AddComponent<StoryPlayerCtrl>();
            }
            // Steps begin only after the window has opened, so actions that use StoryPlayWindow
            // find it.
            ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.StoryPlayWindow, window =>
            {
                if (startCall != null)
                {
                    startCall();
                }
                NextStep();
            }, ELoadType.Default);
        }

        /// <summary>
        /// The action made for a StoryDataConfig row, null for an unknown SampleType.
        /// </summary>
        public static StoryAction CreateAction(StoryDataConfig config)
        {
            StorySample sample;
            StoryAction action;
            switch (config.SampleType)
            {
                case 1: sample = new CreateModelSample(); action = new CreatGameObjAction(); break;
                case 2: sample = new GameObjDisappearStorySample(); action = new DisappearStoryAction(); break;
                case 3: sample = new ObjMoveStorySample(); action = new ObjMoveStoryAction(); break;
                case 4: sample = new TurnBodyStorySample(); action = new TurnBodyStoryAction(); break;
                case 5: sample = new PlayAnimStorySample(); action = new PlayAnimStoryAction(); break;
                case 21: sample = new CamShakeStorySample(); action = new CamShakeStoryAction(); break;
                case 22: sample = new CamFieldViewSample(); action = new CamFieldViewStoryAction(); break;
                case 23: sample = new CamRotateSample(); action = new CamRotateAction(); break;
                case 24: sample = new CamMoveStorySample(); action = new CamMoveStoryAction(); break;
                case 25: sample = new CamAppearStorySample(); action = new CamAppearAction(); break;
                case 26: sample = new CamCCMStroySample(); action = new CamCCMAction(); break;
                case 31: sample = new CamptionShowStorySample(); action = new CamptionShowSotryAction(); break;
                case 32: sample = new TalkStorySample(); action = new TalkStoryAction(); break;
                case 33: sample = new ScreenChangeAlphaStorySample(); action = new ScreenChangeAlphaStoryAction(); break;
                case 34: sample = new PlayBgMusicStorySample(); action = new PlayBgMusicStoryAction(); break;
                case 35: sample = new PlayAudioStorySample(); action = new PlayAudioStoryAction(); break;
                case 37: sample = new PlayCameraAnimatorActionSample(); action = new PlayCameraAnimatorAction(); break;
                default: return null;
            }
            // Example: a row with SampleType 3 has its id and Value parsed into an
            // ObjMoveStorySample, which is handed to a new ObjMoveStoryAction.
            sample.Parse(config.id, config.Value);
            action.setData(sample);
            return action;
        }

        private void NextStep()
        {
            // The finished step's actions are unhooked and exited before the index moves on.
            ExitActions();
            mStepIndex++;
            // A story stopped meanwhile, for example by a callback, leaves mStory null, so nothing
            // more plays.
            if (mStory == null)
            {
                return;
            }
            // Example: with 3 steps, indices 0, 1 and 2 play, and index 3 finishes the story.
            if (mStepIndex >= mStory.Steps.Length)
            {
                Finish();
                return;
            }
            long[] sids = mStory.Steps[mStepIndex];
            for (int i = 0; i < sids.Length; i++)
            {
                StoryDataConfig config = ConfigManager.Instance.GetConfigFromDic<StoryDataConfig>(sids[i]);
                // Rows missing from the config or with an unknown SampleType are skipped and not
                // waited for.
                StoryAction action = config == null ? null : CreateAction(config);
                if (action != null)
                {
                    action.onEnterComplete = a => a.Excute();
                    action.onActionComplete = OnActionComplete;
                    mActions.Add(action);
                }
            }
            // Reset before any Enter, so an action that completes during Enter is counted.
            mCompleteCount = 0;
            if (mActions.Count == 0)
            {
                // A step with no usable actions passes straight to the next one; each such step
                // adds a level of recursion.
                NextStep();
                return;
            }
            // Enter runs over a copy because an action completing inside Enter can trigger
            // NextStep, which clears mActions.
            List<StoryAction> actions = new List<StoryAction>(mActions);
            for (int i = 0; i < actions.Count; i++)
            {
                actions[i].Enter();
            }
        }

        private void OnActionComplete(StoryAction action)
        {
            // Completions from actions no longer in the current step are ignored.
            if (!mActions.Contains(action))
            {
                return;
            }
            mCompleteCount++;
            // Example: a step with 3 actions advances on its third counted completion.
            if (mCompleteCount >= mActions.Count)
            {
                NextStep();
            }
        }

        private void ExitActions()
        {
            for (int i = 0; i < mActions.Count; i++)
            {
                // The callback is cleared before Exit, so an action reporting completion while
                // exiting cannot re-enter NextStep.
                mActions[i].onActionComplete = null;
                mActions[i].Exit();
            }
            mActions.Clear();
        }

        private void Finish()
        {
            // Saved because Stop nulls mEndCall; running it after cleanup lets it start another
            // story.
            CallBack endCall = mEndCall;
            Stop();
            if (endCall != null)
            {
                endCall();
            }
        }

        /// <summary>
        /// Ends the story at once: its window and scene go.
        /// </summary>
        public void Stop()
        {
            ExitActions();
            mStory = null;
            mEndCall = null;
            if (StoryPlayerCtrl.Instance != null)
            {
                // Destroying the controller also removes its story root, its camera and everything
                // parented under them.
                Object.Destroy(StoryPlayerCtrl.Instance.gameObject);
            }
            if (ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.StoryPlayWindow))
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.StoryPlayWindow);
            }
        }

        /// <summary>
        /// Unlike Stop, this leaves the controller and window in place; clearing instance makes the
        /// next Instance access create a fresh manager.
        /// </summary>
        public void Dispose()
        {
            ExitActions();
            mStory = null;
            mEndCall = null;
            instance = null;
        }
    }
}
