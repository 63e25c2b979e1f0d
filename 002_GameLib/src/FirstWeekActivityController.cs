/*
 * Runs the first-week activity window: a right-hand tag list of days, a bottom tag list of the
 * panel types set up for the chosen day, and either a task panel or a shop panel under them.
 * Picking a day loads that day's FirstWeekActivityConfig into currConfig and rebuilds the bottom
 * tags. Picking a bottom tag goes through RefreshView, which shows exactly one of the two panels.
 * PassDay, the number of days since the player was created, decides which tags are greyed and is
 * read again when the across-day event fires. A once-per-second countdown built on TimerManager
 * reads currConfig's end times.
 */
using HonorCore.Enent;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace GameLib
{
    class FirstWeekActivityController : AorWindowBase
    {
        private AorButton closeBtn;
        private PageTagManager _RightPageTag;
        private PageTagManager _BottomPageTag;
        private Transform taskPanel;//任务界面
        private Transform shopPanel;//商店界面
        private FirstWeekActivityConfig currConfig;//当前选中活动的配置
        private ShowPanelType currType;//当前选中的页签
        /// <summary>
        /// Bottom tag index last picked. It is passed as the starting selection whenever a new day
        /// is picked, so the same tag position stays selected when switching days.
        /// </summary>
        private int SelectTypeIndex;
        /// <summary>
        /// Compared with day numbers (index + 1) in OnTagInit and with currConfig.startTime in
        /// OnBottomTagInit to decide greying.
        /// </summary>
        private int PassDay;//当前游戏中的天数
        private Text TimeTip;
        private Text TimeText;

        public override void OnAwake()
        {
            base.OnAwake();
            closeBtn = transform.Find("closeBtn").GetComponent<AorButton>();
            _RightPageTag = transform.Find("RightPageTag").GetComponent<PageTagManager>();
            _BottomPageTag = transform.Find("BottomPageTag").GetComponent<PageTagManager>();
            taskPanel = transform.Find("TaskPanel");
            shopPanel = transform.Find("ShopPanel");
            
            TimeTip=transform.Find("Timer/tip").GetComponent<Text>();
            TimeText = TimeTip.transform.Find("Text").GetComponent<Text>();

            closeBtn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.FirstWeekWindow);
            });

            // Read here so the tag init callbacks fired from OnStart already have a value to
            // compare against.
            PassDay = CommonModel.Inst.GetCreatPlayerPassDay();
            SelectTypeIndex = 0;

            transform.Find("ViewBG").GetComponent<AorRawImage>().LoadImage("TextureTest/FirstWeekAvtive/BG");
        }

        protected override void OnStart()
        {
            base.OnStart();
            LoadRawImage();
            InitRightPageTag();
            InitTimeShow();

            // The params object[] signature of InitRightPageTag lets it serve as the event
            // handler. When the day rolls over, PassDay is read again and the day tags are
            // rebuilt. OnDestroy removes the handler.
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, InitRightPageTag);
        }

        private void LoadRawImage()
        {
            Transform panel = transform.Find("Bg");
            panel.Find("MiddleLeft").GetComponent<AorRawImage>().LoadImage("TextureTest/FirstWeekAvtive/FirstWeek_Middle");
            panel.Find("MiddleRiht").GetComponent<AorRawImage>().LoadImage("TextureTest/FirstWeekAvtive/FirstWeek_Middle");
            panel.Find("Right").GetComponent<AorRawImage>().LoadImage("TextureTest/FirstWeekAvtive/FirstWeek_Left");
            panel.Find("MiddleTopTip").GetComponent<AorRawImage>().LoadImage("TextureTest/FirstWeekAvtive/Titile");
        }

        private void InitRightPageTag(params object[] args)
        {
            // Read again because this also runs on day rollover, when the count has grown.
            PassDay = CommonModel.Inst.GetCreatPlayerPassDay();
            List<string> _rightNames = FirstWeekActivityModel.Inst.GetTitleList();
            // The flag and the init callback are both assigned before InitData, so OnTagInit can
            // grey each day tag and attach its red point.
            _RightPageTag.needInitCallBack = true;
            _RightPageTag.OnInitTagCallback = OnTagInit;
            _RightPageTag.InitData(_rightNames, OnTagChange,
                null, new Vector2(0, -70), 0);
        }

        private void OnTagChange(int index, GameObject nobj, GameObject oldobj)
        {
            // Tag indices start at zero and days start at one, so index 0 maps to day 1.
            int day = index + 1;
            currConfig = FirstWeekActivityModel.Inst.GetConfig(day);

            List<string> bottomTagNames = new List<string>();
            // Bottom tags follow the order of ShowPanelTypes, so bottom index i maps back to
            // ShowPanelTypes[i] in OnBottomTagChange and OnBottomTagInit.
            for (int i = 0; i < currConfig.ShowPanelTypes.Length; i++)
            {
                ShowPanelType tp = (ShowPanelType)currConfig.ShowPanelTypes[i];
                bottomTagNames.Add(FirstWeekActivityModel.Inst.GetShowPanelName(tp));
            }

            _BottomPageTag.OnInitTagCallback = OnBottomTagInit;
            _BottomPageTag.needInitCallBack = true;
            _BottomPageTag.InitData(bottomTagNames, OnBottomTagChange,
                null, new Vector2(170, 0), SelectTypeIndex);
        }

        private void OnTagInit(int index, GameObject _tran)
        {
            int day = index + 1;
            AorButton unSelect = _tran.transform.Find("UnSelect").GetComponent<AorButton>();
            AorButton select = _tran.transform.Find("Select").GetComponent<AorButton>();
            // A day later than PassDay is greyed in both its states. With PassDay 3, index 3 (day
            // 4) and every later tag turn grey, while days 1 to 3 do not.
            unSelect.SetGray(day > PassDay);
            select.SetGray(day > PassDay);

            RedPointPref redPointPref = unSelect.transform.Find("RedPointPref").GetComponent<RedPointPref>();
            redPointPref.Init(RedPointType.FirstWeekActivity_Day, day);
        }

        private void OnBottomTagChange(int index, GameObject nobj, GameObject oldobj)
        {
            // Stored so that the next day switch opens on the same tag position.
            SelectTypeIndex = index;
            ShowPanelType type = (ShowPanelType)currConfig.ShowPanelTypes[index];
            RefreshView(type);
        }

        private void OnBottomTagInit(int index, GameObject _tran)
        {
            AorButton unSelect = _tran.transform.Find("UnSelect").GetComponent<AorButton>();
            AorButton select = _tran.transform.Find("Select").GetComponent<AorButton>();
            // Every bottom tag of the day shares one result. With startTime 2, the tags are grey
            // at PassDay 2 and normal at PassDay 3.
            unSelect.SetGray(currConfig.startTime >= PassDay);
            select.SetGray(currConfig.startTime >= PassDay);

            RedPointPref redPointPref = unSelect.transform.Find("RedPointPref").GetComponent<RedPointPref>();
            // The red point is keyed by both the panel type of this tag and the config id of the
            // selected day.
            redPointPref.Init(RedPointType.FirstWeekActivity_Type, new object[]{(ShowPanelType)currConfig.ShowPanelTypes[index], (int)currConfig.id });

            // Only the fourth tag (index 3) swaps both its states to the PageTag_3 sprite. All
            // other tags keep their prefab look.
            if (index != 3)
            {
                return;
            }

            AorImage unSelectImage = unSelect.GetComponent<AorImage>();
            unSelectImage.LoadImage("AtlasTest/FirstWeekActive/FirstWeekAtlas_RGB", "PageTag_3");
            AorImage selectImage = _tran.transform.Find("Select").GetComponent<AorImage>();
            selectImage.LoadImage("AtlasTest/FirstWeekActive/FirstWeekAtlas_RGB", "PageTag_3");

        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        private void RefreshView(ShowPanelType type)
        {
            // Assigned first because both SetTaskPanel and SetShopPanel read currType.
            currType = type;
            SetTaskPanel();
            SetShopPanel();
        }
        /// <summary>
        /// 设置任务界面
        /// </summary>
        private void SetTaskPanel()
        {
            // Every type other than ZheKouQiangGou counts as a task list.
            bool isTask = currType != ShowPanelType.ZheKouQiangGou;
            taskPanel.gameObject.SetActive(isTask);
            if (!isTask)
            {
                return;
            }
            // Keeps the server tasks whose TaskChildType equals the int value of the chosen panel
            // type. Null entries are dropped.
            List<TaskItemData> dataList = FirstWeekActivityModel.Inst.allTaskDataForServer.FindAll((_data) =>
            {
                return _data != null ? _data.BaseData.TaskChildType == (int)currType : false;
            });
            taskPanel.GetComponent<FirstWeekTaskPanel>().SetPanel(dataList);
        }
        /// <summary>
        /// 设置商店界面
        /// </summary>
        private void SetShopPanel()
        {
            bool isShow = currType == ShowPanelType.ZheKouQiangGou;
            shopPanel.gameObject.SetActive(isShow);
            if (!isShow)
            {
                return;
            }
            shopPanel.GetComponent<FirstWeekShopPanel>().SetPanel(currConfig);
        }

        /// <summary>
        /// 初始化倒计时
        /// </summary>
        private void InitTimeShow()
        {
            // Called once right away so the text shows without waiting a second. RemoveTimer runs
            // before AddTimer so that calling this again does not leave a second OnTimer
            // registered.
            OnTimer();
            TimerManager.RemoveTimer(OnTimer);
            TimerManager.AddTimer(1f, OnTimer);
        }

        private void OnTimer()
        {
            // Unity's overloaded == is true once this component is destroyed, so a tick arriving
            // after the window closes does nothing.
            if(this == null)
            {
                return;
            }

            string tp = Lang.get("FirstWeek_TimeOver_MakeTask");
            // First phase: count down to endTime under the task tip. A negative result means
            // endTime has passed, and the count switches to getAwardEndTime under the award tip.
            int timeNum = FirstWeekActivityModel.Inst.GetNowTimeWithTargetTime(currConfig.endTime);
            if (timeNum < 0)
            {
                tp = Lang.get("FirstWeek_TimeOver_GetAward");
                timeNum = FirstWeekActivityModel.Inst.GetNowTimeWithTargetTime(currConfig.getAwardEndTime);
            }

            // Once both times have passed, the text keeps its last value and no further tick is
            // scheduled, so the countdown stops.
            if (timeNum < 0)
            {
                return;
            }

            TimeTip.text = tp;
            TimeText.text = TimeUtils.GetTimeFormatExtra(timeNum);
            TimerManager.AddTimer(1, OnTimer);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Matches the subscription made in OnStart.
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, InitRightPageTag);
        }
    }
}
