/*
 * Shows a daily stamina handout that has several time windows per day, and lets the player claim
 * the reward for the current window. OnStart reads the activity config passed as start arguments,
 * loads the reward config list and calls ShowPanel once per second. Each refresh runs
 * CalculateIndex to pick a state and a window index, then lays out the panel for that state. The
 * claim button sends a request; its reply updates the player model locally, records the claimed
 * id, plays a success effect and refreshes again. The state in type and index is shared by every
 * refresh step, so CalculateIndex must run before anything reads them.
 */
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    ///发放体力活动 
    /// </summary>
    internal class ActivityGetPowerWindow : AorWindowBase
    {
        /// <summary>
        /// 活动配置表
        /// </summary>
        List<RewardTroopsActivityConfig> _rewardTroopsActivityConfigList = new List<RewardTroopsActivityConfig>();
        /// <summary>
        /// 当前活动的基本数据
        /// </summary>
        private ActivityShortInfo m_currentData;
        /// <summary>
        /// 窗口组件
        /// </summary>
        private AorWindowBase _windowBase;
        /// <summary>
        /// Comes from the window's start arguments. Its OpenTime pairs decide the state and its
        /// FinalOpenTime pairs are what the panel displays; both are read at the same index.
        /// </summary>
        private ActivityConfig _activityConfig;
        /// <summary>
        /// 关闭
        /// </summary>
        private AorButton _closeBtn;
        /// <summary>
        /// 领取
        /// </summary>
        private AorButton _getBtn;
        /// <summary>
        /// 活动开放的时间
        /// </summary>
        private Text _timeText;
        /// <summary>
        /// 距离下次开放的时间
        /// </summary>
        private Text _nextTimeText;
        /// <summary>
        /// 距离下次开放剩余的时间
        /// </summary>
        private Text _nextLeftTimeText;
        /// <summary>
        /// 描述图片
        /// </summary>
        private Transform _awardIma;
        /// <summary>
        /// 辟邪余毛
        /// </summary>
        private AorRawImage _ima1;
        /// <summary>
        /// 热气
        /// </summary>
        private AorRawImage _ima2;
        /// <summary>
        /// 数字根节点
        /// </summary>
        private Transform _NumRoot;
        private Transform _effectRoot;
        private Transform _yumaoEffectRoot;
        private Transform _reqiEffectRoot;
        private Transform _NumLeft;
        private Transform _NumRight;
        /// <summary>
        /// State chosen by CalculateIndex on each refresh. While it is OpenNotGet, the
        /// once-a-second refresh is skipped.
        /// </summary>
        private GetPowerOpenType type;
        /// <summary>
        /// 可以领取的下标
        /// </summary>
        private int index;
        /// <summary>
        /// 图标的路径
        /// </summary>
        private string _ima1_icon_Path = "Texture/Activity/ActivityGetPowerWindow/Action_force_big";
        /// <summary>
        /// ImageState appends "_blue" to both icon paths whenever the reward is not claimable.
        /// </summary>
        private string _ima2_icon_Path = "Texture/Activity/ActivityGetPowerWindow/physical_strength_big";
        /// <summary>
        /// 是否是第一次初始化面板
        /// </summary>
        bool isFirstInit = true;
        /// <summary>
        /// Caches the buttons, texts, images and effect roots by fixed child paths under "Window#",
        /// and hides the award images until the first refresh shows them. A renamed child makes
        /// Find return null, and the chained GetComponent then throws.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            var title = transform.Find("Window#");
            _closeBtn = title.Find("Background/closeBtn/close").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_closeBtn,this.Close);

            _getBtn = title.Find("GetBtn").GetComponent<AorButton>();
            _timeText = title.Find("Panel/Time/TimeText").GetComponent<Text>();
            _nextTimeText = title.Find("Panel/TimeNext/TimeText").GetComponent<Text>();
            _nextLeftTimeText = title.Find("Panel/TimeNext/TimeText_1").GetComponent<Text>();
            _awardIma = title.Find("Panel/AwardIma");
            _ima1 = _awardIma.Find("Ima_1").GetComponent<AorRawImage>();
            _ima2 = _awardIma.Find("Ima_2").GetComponent<AorRawImage>();
            _effectRoot = title.Find("Panel/EffectRoot");
            _yumaoEffectRoot = title.Find("Panel/AwardIma/Ima_1/effectRootYuMao");
            _reqiEffectRoot = title.Find("Panel/AwardIma/Ima_2/effectRootReQi");
            _NumRoot = title.Find("Panel/NumRoot");
            _NumLeft = _NumRoot.Find("NumLeft");
            _NumRight = _NumRoot.Find("NumRight");
            _windowBase = base.GetComponent<AorWindowBase>();
            _awardIma.gameObject.SetActive(false);
        }
        protected override void OnStart()
        {
            base.OnStart();
            // The start arguments are expected to be an object array whose first element is the
            // ActivityConfig.
            var startArgs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ActivityGetPowerWindow);
            if (startArgs == null)
            {
                Debug.LogError("_windowBase.StartArgs == null");
            }
            else
            { _activityConfig = ((object[])startArgs)[0] as ActivityConfig; }
            // Fills the list with the reward configs. Entry i is used as the reward for OpenTime
            // window i, so both must be in the same order.
            ConfigManager.Instance.GetConfigDic(_rewardTroopsActivityConfigList);
          
            // ShowPanel is invoked by name, first immediately and then every second, so renaming
            // it silently stops the refresh.
            InvokeRepeating("ShowPanel", 0, 1);
            GameUtils.CreateContinueEffect("Effect/uiEffect/UI_lingqutili_effect/ui_lingqujiasu_effect", _yumaoEffectRoot, (GameObject obj) =>
            {
                // Unity's overloaded equality makes a destroyed window compare equal to null. If
                // the window closed while the looping effect was loading, the new effect object is
                // destroyed.
                if (this == null)
                {
                    UnityEngine.Object.Destroy(obj);
                    return;
                }
            });
            GameUtils.CreateContinueEffect("Effect/uiEffect/UI_lingqutili_effect/ui_lingqutili_effect", _reqiEffectRoot, (GameObject obj) =>
            {
                if (this == null)
                {
                    UnityEngine.Object.Destroy(obj);
                    return;
                }
            });
        }

        private void ShowPanel()
        {
            // Skipping the refresh while the reward is claimable leaves the bound button and digit
            // images untouched. The claim reply calls RefreshPanel itself, which moves type off
            // OpenNotGet and lets the periodic refresh resume.
            if (type != GetPowerOpenType.OpenNotGet)
            RefreshPanel();
        }
        /// <summary>
        /// Walks the day's windows in order, comparing them with the current second of the day. A
        /// window that has not started gives UnOpen and stops the walk. A window in progress and
        /// unclaimed gives OpenNotGet and stops. A window in progress but already claimed gives
        /// OpenHasGet and the walk continues, so a later unstarted window turns it into UnOpen.
        /// Windows that are already over are passed by. If every window is over, type stays Null
        /// with index 0. Example: with windows 3600-7200 and 43200-46800, at 5000 with the first
        /// claimed, the walk ends at UnOpen with index 1.
        /// </summary>
        public void CalculateIndex()
        {
            type = GetPowerOpenType.Null;
            index = 0;
            var time = TimeUtils.GetCurrentDaySecondS();
            for (int i = 0; i < _activityConfig.OpenTime.Length; i++)
            {
                var openTime = _activityConfig.OpenTime[i];
                // Claimed windows are tracked by reward config id in ActivityModel's list, which
                // the claim reply appends to.
                var isGotten = ActivityModel.Inst.RewardTheTroopsList.Contains((int)_rewardTroopsActivityConfigList[i].id);
                if (time < openTime[0])
                {
                    index = i;
                    type = GetPowerOpenType.UnOpen;
                    break;
                }
                else if (time >= openTime[0] && time <= openTime[1])
                {
                    index = i;
                    if (isGotten)
                        type = GetPowerOpenType.OpenHasGet;
                    else
                    {
                        type = GetPowerOpenType.OpenNotGet;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 刷新整个面板
        /// </summary>
        public void RefreshPanel()
        {
            CalculateIndex();
            switch (type)
            {
                // Null means every window today is over. Index is 0, so the first window is shown
                // as the next opening.
                case GetPowerOpenType.Null:
                    _timeText.transform.parent.gameObject.SetActive(false);
                    _nextTimeText.transform.parent.gameObject.SetActive(true);
                    _getBtn.gameObject.SetActive(false);
                    _NumRoot.gameObject.SetActive(false);
                    _yumaoEffectRoot.gameObject.SetActive(false);
                    _reqiEffectRoot.gameObject.SetActive(false);
                    _nextTimeText.text = TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][0]) + " - " + TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][1]) + " UTC";
                    break;
                // Same layout as Null, but index points at the next window still to start today.
                case GetPowerOpenType.UnOpen:
                    _timeText.transform.parent.gameObject.SetActive(false);
                    _nextTimeText.transform.parent.gameObject.SetActive(true);
                    _getBtn.gameObject.SetActive(false);
                    _NumRoot.gameObject.SetActive(false);
                    _yumaoEffectRoot.gameObject.SetActive(false);
                    _reqiEffectRoot.gameObject.SetActive(false);
                    _nextTimeText.text = TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][0]) + " - " + TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][1]) + " UTC";
                    break;
                case GetPowerOpenType.OpenHasGet:
                    // When the claimed window is the last one, the next opening shown is the first
                    // window. Example: with three windows and index 2, 3 <= 3, so index becomes 0.
                    // Otherwise index is kept.
                    if (_activityConfig.FinalOpenTime.Length <= index+1)
                    {
                        index = 0;
                    }
                    _timeText.transform.parent.gameObject.SetActive(false);
                    _nextTimeText.transform.parent.gameObject.SetActive(true);
                    _getBtn.gameObject.SetActive(false);
                    _NumRoot.gameObject.SetActive(false);
                    _yumaoEffectRoot.gameObject.SetActive(false);
                    _reqiEffectRoot.gameObject.SetActive(false);
                    _nextTimeText.text = TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][0]) + " - " + TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][1]) + " UTC";
                    break;
                case GetPowerOpenType.OpenNotGet:
                    // The closure below captures this config and its sid, so a click claims the
                    // window that was current when the handler was bound.
                    var activityConfig = _rewardTroopsActivityConfigList[index];
                    var sidActivity = (int)activityConfig.id;
                    _getBtn.gameObject.SetActive(true);
                    _yumaoEffectRoot.gameObject.SetActive(true);
                    _reqiEffectRoot.gameObject.SetActive(true);
                    _timeText.transform.parent.gameObject.SetActive(true);
                    _nextTimeText.transform.parent.gameObject.SetActive(false);
                    _timeText.text = TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][0]) + " - " + TimeUtils.ConvertSecondSTo_h_m(_activityConfig.FinalOpenTime[index][1]);
                    // The handler is bound again on each refresh that reaches OpenNotGet.
                    UIUtils.JustAddOneButtonEvent(_getBtn, () =>
                    {
                        // When the player already holds at least Pve_Max points, the claim is
                        // refused with a floating message and no request is sent.
                        if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Pve, StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Pve_Max)), false, ""))
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_1"), 0.5f, 0, false);
                            return;
                        }
                        var targetCount = TargetCount(activityConfig);

                        // When TargetCount is below the configured count, a confirm dialog naming
                        // Pve_Max is shown, and the request is sent only after confirmation.
                        // Example: max 100, points 70 and count 50 give a target of 30, which
                        // differs from 50, so the dialog appears.
                        if (activityConfig.count != targetCount)
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("RewardTheTroopsActivityWindow_6") + GameUtils.GetGlobalDef(GlobalDef.Pve_Max) + Lang.get("RewardTheTroopsActivityWindow_7"), Lang.get("Common_Title"), null, (object[] obj) =>
                            {
                                GameNetBase.getNet<ActivityNet>().GetPvePortGetPve(sidActivity, 0, (ErlArray erlArray) =>
                                {
                                    _getBtn.gameObject.SetActive(false);
                                    PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_5") + activityConfig.xcount + Lang.get("lansign5") + Lang.get("RewardTheTroopsActivityWindow_2") + targetCount, 0.5f, 0, false);
                                    // The model is updated locally with the capped stamina amount
                                    // and the full xcount of the other resource. The id is added
                                    // to the list so that the next CalculateIndex sees this window
                                    // as claimed.
                                    PlayerModel.Inst.AddCoinResource(ResType.Res_Pve, targetCount);
                                    PlayerModel.Inst.AddCoinResource(ResType.Res_Pvp, activityConfig.xcount);
                                    ActivityModel.Inst.RewardTheTroopsList.Add(sidActivity);
                                    // RefreshPanel waits until the success effect has finished,
                                    // then recalculates the state.
                                    ShowEffect(() => { RefreshPanel(); });
                                    Main.Inst.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
                                });
                            });
                        }
                        else
                        {
                            // Same reply handling as the confirmed path, with a sound added.
                            GameNetBase.getNet<ActivityNet>().GetPvePortGetPve(sidActivity, 0, (ErlArray erlArray) =>
                            {
                                _getBtn.gameObject.SetActive(false);
                                GameAudioManager.Inst.PlayAudioByID(10037);
                                PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_5") + activityConfig.xcount + Lang.get("lansign5") + Lang.get("RewardTheTroopsActivityWindow_2") + targetCount, 0.5f, 0, false);
                                PlayerModel.Inst.AddCoinResource(ResType.Res_Pve, targetCount);
                                PlayerModel.Inst.AddCoinResource(ResType.Res_Pvp, activityConfig.xcount);
                                ActivityModel.Inst.RewardTheTroopsList.Add(sidActivity);
                                ShowEffect(() => { RefreshPanel(); });
                                Main.Inst.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
                            });
                        }
                    }
                    );
                    // Shows xcount on the left and the configured count, not the capped amount, on
                    // the right.
                    _SetNumRoot(activityConfig.xcount, activityConfig.count, false);
                    break;
            }
            // The countdown to the next opening runs only in the non-claimable states.
            if (type != GetPowerOpenType.OpenNotGet)
                OnTimer();
            ImageState();
        }
        /// <summary>
        /// 显示特效
        /// </summary>
        public void ShowEffect(CallBack call)
        {
            // Spawns the success effect. Once it is loaded, the callback and the effect's
            // destruction happen after a one-second timer, or at once if the window was already
            // destroyed.
            GameUtils.CreateContinueEffect("Effect/uiEffect/UI_lingqutili_effect/ui_lingquchenggong_effect", _effectRoot, effObj =>
            {
                if (this == null)
                {
                    call();
                    UnityEngine.Object.Destroy(effObj);
                    return;
                }
                TimerManager.AddTimer(1, () =>
                {
                    if (this == null)
                        return;
                    call();
                    UnityEngine.Object.Destroy(effObj);
                }, true, false);

            });
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        public void OnTimer()
        {
            // Counts down to the start of FinalOpenTime[index]. A start that has already passed
            // today is moved to tomorrow by adding 86400. Example: now 80000 and start 3600 give
            // 3600 + 86400 - 80000 = 10000 seconds.
            var currentTime = TimeUtils.GetCurrentDaySecondS();
            var targetTime = _activityConfig.FinalOpenTime[index][0];
            if (targetTime < currentTime)
            {
                targetTime += 86400;
            }
            var leftTime = targetTime - currentTime;
            // While the window exists, the method schedules itself again after one second through
            // TimerManager. Once the window is destroyed, the timer is removed.
            if (this != null)
            {
                _nextLeftTimeText.text = TimeUtils.GetTimeDesc(leftTime, 3);
                TimerManager.AddTimer(1, OnTimer, true, true);
            }
            else
                TimerManager.RemoveTimer(OnTimer);
        }

        /// <summary>
        /// Uses the normal icons only when the reward is claimable, and the "_blue" variants
        /// otherwise.
        /// </summary>
        private void ImageState()
        {
            _awardIma.gameObject.SetActive(true);
            string newIma1_icon_Path = type == GetPowerOpenType.OpenNotGet ? _ima1_icon_Path : _ima1_icon_Path + "_blue";
            string newIma2_icon_Path = type == GetPowerOpenType.OpenNotGet ? _ima2_icon_Path : _ima2_icon_Path + "_blue";
            _ima1.LoadImage(newIma1_icon_Path);
            _ima2.LoadImage(newIma2_icon_Path);
            // The drop-in from y 400 to 0 over half a second plays only if the very first refresh
            // finds the reward claimable, because isFirstInit is cleared after the first call
            // whatever the state.
            if (type == GetPowerOpenType.OpenNotGet &&isFirstInit)
            {
                _awardIma.localPosition = new Vector3(0, 400, 0);
                _awardIma.DOLocalMoveY(0, 0.5f, true);
            }
            isFirstInit = false;
        }

        private void _SetNumRoot(int leftNum, int rightNum, bool isUsed = false)
        {
            _SetNum(_NumLeft, leftNum, isUsed);
            _SetNum(_NumRight, rightNum, isUsed);
        }
        /// <summary>
        /// 设置数字的图片
        /// </summary>
        private void _SetNum(Transform root, int num, bool isUseFeed)
        {
            // Draws a number of up to three digits from digit sprites named "green_" plus the
            // digit, showing only as many digit images as needed. Example: 125 gives units 5, tens
            // 2 and hundreds 1, while 7 shows only the units image. Negative numbers and numbers
            // of 1000 or more hide the whole root.
            var unitsImage = root.Find("Num_UnitsDigit").GetComponent<AorImage>();
            var tensImage = root.Find("Num_TensDigit").GetComponent<AorImage>();
            var hundredsImage = root.Find("Num_HundredsDigit").GetComponent<AorImage>();
            root.gameObject.SetActive(true);
            string newColor = "green_";
            if (num < 10 && num >= 0)
            {
                unitsImage.gameObject.SetActive(true);
                tensImage.gameObject.SetActive(false);
                hundredsImage.gameObject.SetActive(false);
                unitsImage.LoadImage("Atlas/NumberAtlas/Number_RGBA", newColor + num, null, "Atlas/NumberAtlas/Number_RGBAMat");
            }
            else if (num >= 10 && num < 100)
            {
                unitsImage.gameObject.SetActive(true);
                tensImage.gameObject.SetActive(true);
                hundredsImage.gameObject.SetActive(false);
                var unit = num % 10;
                var ten = num / 10;
                unitsImage.LoadImage("Atlas/NumberAtlas/Number_RGBA", newColor + unit, null, "Atlas/NumberAtlas/Number_RGBAMat");
                tensImage.LoadImage("Atlas/NumberAtlas/Number_RGBA", newColor + ten, null, "Atlas/NumberAtlas/Number_RGBAMat");
            }
            else if (num >= 100 && num < 1000)
            {
                unitsImage.gameObject.SetActive(true);
                tensImage.gameObject.SetActive(true);
                hundredsImage.gameObject.SetActive(true);
                var unit = num % 10;
                var ten = num / 10 % 10;
                var hundred = num / 100;
                unitsImage.LoadImage("Atlas/NumberAtlas/Number_RGBA", newColor + unit, null, "Atlas/NumberAtlas/Number_RGBAMat");
                tensImage.LoadImage("Atlas/NumberAtlas/Number_RGBA", newColor + ten, null, "Atlas/NumberAtlas/Number_RGBAMat");
                hundredsImage.LoadImage("Atlas/NumberAtlas/Number_RGBA", newColor + hundred, null, "Atlas/NumberAtlas/Number_RGBAMat");
            }
            else
            {
                root.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 获得体力值计算
        /// </summary>
        int TargetCount(RewardTroopsActivityConfig _RewardTroopsActivityConfig)
        {
            // Returns how much stamina can be added without passing Pve_Max: the room left, capped
            // by the configured count. Example: max 100, points 70 and count 50 give room 30, so
            // the result is 30; with points 20 the result is 50. The result is negative when the
            // points already exceed the maximum.
            var pveMax = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Pve_Max));
            var pveOftenHas = pveMax - PlayerModel.Inst.PvePoint;
            var tmpPveGetNum = 0;
            if (pveOftenHas >= _RewardTroopsActivityConfig.count)
            {
                tmpPveGetNum = (int)_RewardTroopsActivityConfig.count;
            }
            else
            {
                tmpPveGetNum = pveOftenHas;
            }
            return tmpPveGetNum;
        }
        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActivityGetPowerWindow, null);
        }
    }
}
