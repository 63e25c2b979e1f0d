/*
 * Shows help text for a Sociaty activity taken from the window manager's start arguments: args[0]
 * is the activity data, and args[1] is a bool telling whether the window was opened from the
 * activity window. For the dark soul attack script it loads a fixed banner and, while the state is
 * AttackingBoss, shows a countdown refreshed by a one-second timer; any other script gets no
 * countdown. OnTimer stops once the boss phase ends and then clears the text or closes the window
 * depending on that bool. OnDestroy also removes the timer.
 */
using HonorCore.Time;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 帮会活动的帮助信息
    /// </summary>
    public class SociatyActivityDescriptionWindow : AorWindowBase
    {
        AorRawImage activityBg;
        AorText text_Desc;
        AorButton closeButton;
        AorText leftTimeText;
        
        SociatyActivityData activityData;
        
        private bool isFromActivityWindowOpen;
        
        public override void OnAwake()
        {
            base.OnAwake();
            activityBg = this.transform.Find("root/Bg").GetComponent<AorRawImage>();
            text_Desc = this.transform.Find("root/text_desc").GetComponent<AorText>();
            closeButton = this.transform.Find("root/closeBtn").GetComponent<AorButton>();
            leftTimeText = this.transform.Find("root/leftTimeText").GetComponent<AorText>();
        }
        
        protected override void OnStart()
        {
            base.OnStart();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyActivityDescriptionWindow);
            activityData = args[0] as SociatyActivityData;
            // A missing second argument, or one that is not a bool, throws here.
            isFromActivityWindowOpen = (bool)args[1];
            
            var bgName = "";
            var scriptName = activityData.ScriptName;
            switch (scriptName)
            {
                case "active_darkSoulAttack":
                    bgName = "Texture/Activity/DarkSoulAttackActivity/banner_AL_bg_02";
                    if (activityData.State == ActivityState.AttackingBoss)
                    {
                        leftTimeText.text = activityData.ActivityShortInfo.LeftTimeCountDownContent;
                        // The timer calls OnTimer each second until the state leaves
                        // AttackingBoss.
                        TimerManager.AddTimer(1f, OnTimer);
                    }
                    break;
                default:
                    leftTimeText.text = "";
                    break;
            }

            activityBg.LoadImage(bgName);
            
            // Only the first help entry is shown.
            text_Desc.text = activityData.Config.HelpInfo[0];
            
            closeButton.onClick.AddListener((() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyActivityDescriptionWindow);
            }));
        }

        private void OnTimer()
        {
            if (activityData.State != ActivityState.AttackingBoss)
            {
                // When opened from the activity window the window stays open and only the
                // countdown is blanked; otherwise the window closes.
                if (isFromActivityWindowOpen)
                {
                    leftTimeText.text = "";
                }
                else
                {
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyActivityDescriptionWindow);
                }
                TimerManager.RemoveTimer(OnTimer);
                return;
            }

            leftTimeText.text = activityData.ActivityShortInfo.LeftTimeCountDownContent;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
        }
    }
};
