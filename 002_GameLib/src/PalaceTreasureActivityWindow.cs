/*
 * Runs a lottery-wheel activity window. Once the activity details arrive from the network, it
 * fills twenty wheel cells, a draw record list and integral and coin counters, and lets the player
 * spend a coin item on one or ten draws. A draw request blocks further draws and updates local
 * counters on success. A coroutine then walks a selection light around the cells, speeding up and
 * then slowing down, and marks each won cell with an effect and a duplicate count. Two chained 0.8
 * second timers refresh the view, show the awards, restore input and unblock drawing. When coins
 * run short, a hint dialog leads to an exchange dialog that buys 1 to 99 coins with Rmb.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    internal class PalaceTreasureActivityWindow : AorWindowBase
    {
        /// <summary>
        /// Each member's value is the number of draws it stands for, so casting to int gives the
        /// draw count sent to the server and the amount added to the local counters.
        /// </summary>
        public enum DrawTimesType
        {
            Once =1,
            Ten = 10
        }

        /// <summary>
        /// Its value is multiplied by 2 in GetLightSize to pick a pair of sizes from mAllLight;
        /// only Roll is passed in this class.
        /// </summary>
        public enum CellLightType
        {
            Roll = 0,
            HighLight
        }

        #region 右边木槽信息面板
        private Transform mRightPanel;

        private Text mCountDown;
        private Text mDesc;
        /// <summary>
        /// 用来显示抽取记录的部分
        /// </summary>
        private MyScrollList mMyRecordScrollList;

        private AorButton mIntegralShop;
        private Text mIntegralNum;
        #endregion

        #region 中间转盘操作相关
        private Transform mRollPanel;
        private RectTransform mSelectLight;
        private GameObject mBigEffect;
        private GameObject mSmallEffect;
        /// <summary>
        /// Holds the wheel cells in order, filled from children named "0" to "19"; a list index is
        /// the same as the 0-based cell index the server results are converted to.
        /// </summary>
        private List<ItemPref> mAllRollCells = new List<ItemPref>();

        private AorButton mDrawOne;
        private Text mDrawOneCost;
        private AorButton mDrawTen;
        private Text mDrawTenCost;
        private Text mCurOwnPalaceCoin;

        private AorRawImage mMidImage;

        private GameObject mLeftTimesBg;
        private Text mLeftTimes;

        /// <summary>
        /// A number from 1 to 3 is appended to this path at start to pick the centre image.
        /// </summary>
        private string basePath = "TextureTest/PalaceTreasure/";
        #endregion

        #region 数据相关
        private List<PalaceTreasureRecord> mRecordlistData;

        private DrawTimesType mCurDrawTyp;

        /// <summary>
        /// Number of single-cell moves the light makes in the current spin, from
        /// CalculateTotalRollStep; the spin ends when the step counter reaches it.
        /// </summary>
        private int mTotalRollSteps;
        /// <summary>
        /// 0-based cell index of each item won in the current draw, in server order; the last entry
        /// is where the light stops.
        /// </summary>
        private List<int> mCurDrawGetCellIndex;

        private const int TotalCellsNum = 20;

        /// <summary>
        /// Sizes for the selection light, indexed by GetLightSize as lightType*2 plus 0 for a large
        /// cell or 1 for a small one.
        /// </summary>
        private List<Vector2> mAllLight = new List<Vector2>
        {
            new Vector2(120,120),
            new Vector2(120,120),
            new Vector2(90,90),
            new Vector2(80,80),
        };

        /// <summary>
        /// Cells that count as large: they get mBigEffect instead of mSmallEffect when won, and the
        /// large size from mAllLight.
        /// </summary>
        private List<int> mBigIndex = new List<int>() { 0, 6, 10, 16 };

        private List<AwardData> mRetAward;
        #endregion

        #region 公共信息
        private AorButton mCloseBtn;
        #endregion


        #region 数据相关
        private ActivityShortInfo mCurActivityShortInfo;
        private ActivityDataPalaceTreasure mCurAcitvityData;

        /// <summary>
        /// Won cells of the current spin keyed by cell index, each with its spawned effect and how
        /// many times it was won; RefreshView destroys the effects and clears it.
        /// </summary>
        private Dictionary<int, PalaceHasGetCellIndexPair> mHasGetCellDic = new Dictionary<int, PalaceHasGetCellIndexPair>();

        /// <summary>
        /// Step delay tuning for CalCulateNeedWaitTime. With these values the first step waits
        /// 0.5s, the second 0.35s, and later steps 0.2s. In the last six steps, 0.2s is added for
        /// each step past the point six steps from the end.
        /// </summary>
        public float mStartRollTime = 0.5f;
        public int mSpeedStep = 2;
        public float mSpeedCapacity = 0.15f;
        public int mSlowStep = 6;
        public float mSlowCapacity = 0.2f;

        /// <summary>
        /// Set before a draw request is sent. Cleared when the request fails, or 1.6s after the
        /// spin ends, so clicks during a spin do nothing.
        /// </summary>
        private bool mIsInDraw;

        private ItemConfig mPalaceCoinConfig;
        #endregion

        #region 抽特产币提示框
        private GameObject mHintWindow;
        private Text mHintDesc;
        private AorButton mHintCancleBtn;
        private AorButton mHintSureBtn;

        #endregion

        #region 兑换窗口

        private GameObject mExchangeWindow;
        private ItemPref mExchangeLeftItem;
        private ItemPref mExchangeRightItem;
        private Text mExchangeDesc;
        private AorButton mExchangeCloseBtn;
        private AorInputField mExchangeBuyNum;
        private Text mExchangeNeedCost;

        private AorButton mExchangeSubBtn;
        private AorButton mExchangeAddBtn;
        private AorButton mExchangeMaxBtn;
        private AorButton mExchangeBuyBtn;

        /// <summary>
        /// Coin amount in the exchange dialog, kept between 1 and 99 by the clamp, the Max button
        /// and the Add/Sub button states.
        /// </summary>
        private int mExchageNowBuyCount = 1;

        #endregion

        /// <summary>
        /// Caches every UI reference by hierarchy path. Each Find assumes the child exists in the
        /// prefab, and the twenty cells must be named by their index.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            #region 右边面板
            //右边
            mRightPanel = transform.Find("RightPanel");
            mCountDown = mRightPanel.Find("CountDown").GetComponent<Text>();
            mDesc = mRightPanel.Find("Desc").GetComponent<Text>();
            mMyRecordScrollList = mRightPanel.Find("MyRecord/ScrollRect").GetComponent<MyScrollList>();
            mIntegralShop = mRightPanel.Find("IntegralShop").GetComponent<AorButton>();
            mIntegralNum = mIntegralShop.transform.Find("Deposit/Writing").GetComponent<Text>();
            #endregion 

            #region 中间的转盘
            //中间
            mRollPanel = transform.Find("RollPanel");
            mSelectLight = mRollPanel.Find("SelectLight").GetComponent<RectTransform>();
            mBigEffect = mRollPanel.Find("BigEffect").gameObject;
            mSmallEffect = mRollPanel.Find("SmallEffect").gameObject;
            
            for (int i = 0; i < TotalCellsNum; i++)
            {
                mAllRollCells.Add(mRollPanel.Find(i.ToString()).GetComponent<ItemPref>());
            }

            mDrawOne = mRollPanel.Find("DrawOne").GetComponent<AorButton>();
            mDrawOneCost = mDrawOne.transform.Find("Rmb/Writing").GetComponent<Text>();
            mDrawTen = mRollPanel.Find("DrawTen").GetComponent<AorButton>();
            mDrawTenCost = mDrawTen.transform.Find("Rmb/Writing").GetComponent<Text>();
            
            mCurOwnPalaceCoin = mRollPanel.Find("MidBG/Deposit/Writing").GetComponent<Text>();
            mLeftTimesBg = mRollPanel.Find("MidBG/LeftTimesBG/LeftTimes").gameObject;
            mLeftTimes = mRollPanel.Find("MidBG/LeftTimesBG/LeftTimes/Writing").GetComponent<Text>();

            mMidImage = mRollPanel.Find("MidBG/MidImage").GetComponent<AorRawImage>();
            #endregion

            #region 公共
            mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
            #endregion

            #region 提示兑换框
            mHintWindow = transform.Find("HintWindow").gameObject;
            mHintDesc = mHintWindow.transform.Find("Desc").GetComponent<Text>();
            mHintCancleBtn = mHintWindow.transform.Find("Cancel").GetComponent<AorButton>();
            mHintSureBtn = mHintWindow.transform.Find("Sure").GetComponent<AorButton>();
            #endregion

            #region 兑换界面
            mExchangeWindow = this.transform.Find("ExchangeWindow").gameObject;
            mExchangeLeftItem = mExchangeWindow.transform.Find("LeftItem").GetComponent<ItemPref>();
            mExchangeRightItem = mExchangeWindow.transform.Find("RightItem").GetComponent<ItemPref>();
            mExchangeDesc = mExchangeWindow.transform.Find("Desc").GetComponent<Text>();
            mExchangeCloseBtn = mExchangeWindow.transform.Find("CloseBtn").GetComponent<AorButton>();
            mExchangeBuyNum = mExchangeWindow.transform.Find("Buy/ChooseCount").GetComponent<AorInputField>();
            mExchangeSubBtn = mExchangeWindow.transform.Find("Buy/Btn_Sub").GetComponent<AorButton>();
            mExchangeAddBtn = mExchangeWindow.transform.Find("Buy/Btn_Add").GetComponent<AorButton>();
            mExchangeMaxBtn = mExchangeWindow.transform.Find("Buy/Btn_Max").GetComponent<AorButton>();
            mExchangeBuyBtn = mExchangeWindow.transform.Find("Buy/BuyBtn").GetComponent<AorButton>();
            mExchangeNeedCost = mExchangeBuyBtn.transform.Find("Rmb/Writing").GetComponent<Text>();

            #endregion
        }

        /// <summary>
        /// Both dialogs start hidden. The activity details are requested from the network, and
        /// ShowPanel runs when they arrive, so mCurAcitvityData stays null until then.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            mHintWindow.SetActive(false);
            mExchangeWindow.SetActive(false);

            mHintDesc.text = Lang.get("TreasurePalace_Tip4");

            mPalaceCoinConfig = BagManager.GetItemConfigByChildType(ItemChildType.PalaceTreasure_Coin);

            // The first start argument of this window is expected to be the ActivityShortInfo
            // whose script name and sid identify the activity.
            mCurActivityShortInfo = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.PalaceTreasureActivityWindow)[0] as ActivityShortInfo;

            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(mCurActivityShortInfo.scriptName, ShowPanel);

            UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseView);
            UIUtils.JustAddOneButtonEvent(mIntegralShop, OnIntegralShopBtn);
            UIUtils.JustAddOneButtonEvent(mDrawOne, OnDrawOneBtn);
            UIUtils.JustAddOneButtonEvent(mDrawTen, OnDrawTenBtn);

            //提示框
            UIUtils.JustAddOneButtonEvent(mHintCancleBtn, OnHintCancleBtn);
            UIUtils.JustAddOneButtonEvent(mHintSureBtn, OnHintSureBtn);

            mExchangeBuyNum.onEndEdit.AddListener(OnExchageBuyNumChange);

            // Unity's integer Random.Range excludes the upper bound, so this loads image 1, 2 or
            // 3.
            mMidImage.LoadImage(basePath + Random.Range(1,4));

            // Paired with the RemoveEvent in OnDestroy so the handler does not outlive the window.
            Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshViewByResUpdate);
        }

        /// <summary>
        /// Runs as the network callback. It fetches the loaded data by sid, starts the one-second
        /// countdown and binds the first twenty TurnplateItems to the cells in order, so the
        /// activity must supply at least twenty.
        /// </summary>
        private void ShowPanel()
        {
            mCurAcitvityData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataPalaceTreasure>(mCurActivityShortInfo.sid);

            // The remaining-draws badge is shown unless the daily maximum equals 999999.
            mLeftTimesBg.SetActive(mCurAcitvityData.PerDayMaxDrawCount != 999999);

            mDesc.text = mCurAcitvityData.desc;

            //countDown
            CountDown();

            //转轮
            for (int i = 0; i < TotalCellsNum; i++)
            {
                mAllRollCells[i].SetData(mCurAcitvityData.TurnplateItems[i]);
                mAllRollCells[i].ShowName(false);
            }

            RefreshView();
        }

        /// <summary>
        /// Reacts only to Rmb changes, so the exchange dialog's cost colour follows the player's
        /// current Rmb balance.
        /// </summary>
        private void RefreshViewByResUpdate(params object[] _Args)
        {
            ResType type = (ResType)_Args[0];

            if (type != ResType.Res_Rmb)
            {
                return;
            }
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
        }

        /// <summary>
        /// Destroys the won-cell effects left from the last spin and hides the light before
        /// refreshing the record list, integral and coin displays. It is called once the data is
        /// loaded and again after each spin.
        /// </summary>
        private void RefreshView()
        {
            var list = new List<PalaceHasGetCellIndexPair>(mHasGetCellDic.Values);

            for (int i = 0; i < list.Count; i++)
            {
                Destroy(list[i].LightObj.gameObject);
            }

            mHasGetCellDic.Clear();
            mSelectLight.gameObject.SetActive(false);

            RefreshMyRecord();
            RefreshIntegralInfo();
            RefrshRollPanelInfo();
        }

        #region 右边木槽
        /// <summary>
        /// Reschedules itself every second. Removing the timer first keeps a single CountDown timer
        /// registered. Unity's overloaded null check makes the first test true once the window is
        /// destroyed, so a late tick returns early.
        /// </summary>
        private void CountDown()
        {
            if (this == null || this.gameObject == null)
            {
                return;
            }
            if (mCurAcitvityData == null)
            {
                return;
            }

            mCountDown.supportRichText = true;
            mCountDown.text = mCurAcitvityData.DurationTimeCountDownContent;
            HonorCore.Time.TimerManager.RemoveTimer(CountDown);
            HonorCore.Time.TimerManager.AddTimer(1, CountDown, true, false);
        }

        private void RefreshMyRecord()
        {
            mRecordlistData = mCurAcitvityData.Record;

            // The scroll list is sized to the record count and calls RefreshItem for each row it
            // needs to fill.
            mMyRecordScrollList.StartUpdataDragInfo(mRecordlistData.Count, RefreshItem);
        }

        private void RefreshItem(Transform _Tran, int _Index)
        {
            ItemData idata = mRecordlistData[_Index].GetAward;

            // Rows alternate: even indexes get a transparent background, odd ones a
            // semi-transparent brown, and each row shows "name*count [HH:mm:ss]".
            bool isEvenRow = _Index % 2 == 0;
            if (isEvenRow)
            {
                _Tran.GetComponent<Image>().color = new Color(0, 0, 0, 0);

            }
            else
            {
                _Tran.GetComponent<Image>().color = new Color32(137, 65, 42, 180);
            }

            _Tran.Find("Left").GetComponent<Text>().text = idata.name + "*" + idata.count;
            _Tran.Find("Right").GetComponent<Text>().text = " [" + HonorCore.Time.TimeKit.GetDateTime(mRecordlistData[_Index].TimeStamp).ToString("HH:mm:ss") + "]";
        }

        private void RefreshIntegralInfo()
        {
            mIntegralNum.text = mCurAcitvityData.OwnedIntegral.ToString();
            // Remaining draws today: for example, a maximum of 50 with 12 already drawn shows 38.
            mLeftTimes.text = (mCurAcitvityData.PerDayMaxDrawCount - mCurAcitvityData.CurHasDrawCount).ToString();
        }
        #endregion

        #region 中间转盘
        private void RefrshRollPanelInfo()
        {
            mDrawOneCost.text = mCurAcitvityData.PerOnceDrawCostRmb.ToString();
            mDrawTenCost.text = mCurAcitvityData.PerTenDrawCostRmb.ToString();

            // The coin count comes from the bag, not the activity data, so it follows the
            // RemoveItemData after a draw and the coins gained by an exchange.
            int specialCount = BagManager.Inst.GetItemDataCountBySid(mPalaceCoinConfig.id);
            
            mCurOwnPalaceCoin.text = specialCount.ToString();
        }
        #endregion

        #region 底部按钮事件和外部条用
        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.PalaceTreasureActivityWindow);
        }

        private void OnIntegralShopBtn()
        {
            if (mCurAcitvityData.ActivityOver)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
                return;
            }
            // The integral shop gets this window's activity data and calls back to redraw the
            // integral and remaining draws when it returns.
            CallBack callBack = () => { RefreshIntegralInfo(); };
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.PalaceTreasureIntegralShopWindow, ELoadType.Default, mCurAcitvityData, callBack);
        }

        #endregion

        #region 中间转盘兑换询问框，和兑换框
        /// <summary>
        /// Empty input counts as 0, and any value is clamped to 1..99, so "" becomes 1 and "150"
        /// becomes 99. The field text is then rewritten with the clamped value.
        /// </summary>
        private void OnExchageBuyNumChange(string _InputString)
        {
            int count = string.IsNullOrEmpty(_InputString) ? 0 : StringUtils.Str2Int(_InputString);

            int fixCount = Mathf.Clamp(count, 1, 99);

            mExchageNowBuyCount = fixCount;
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
        }

        private void OnHintCancleBtn()
        {
            mHintWindow.SetActive(false);
        }

        /// <summary>
        /// Confirming the hint resets the amount to 1 and rebuilds the exchange dialog before
        /// showing it.
        /// </summary>
        private void OnHintSureBtn()
        {
            mHintWindow.SetActive(false);
            mExchageNowBuyCount = 1;
            RefreshExchageWindow();
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
            mExchangeWindow.SetActive(true);
            
        }

        /// <summary>
        /// 兑换窗口基本信息,每次开启刷新绑定按钮
        /// </summary>
        private void RefreshExchageWindow()
        {
            //关闭按钮
            UIUtils.JustAddOneButtonEvent(mExchangeCloseBtn, () =>
            {
                mExchangeWindow.SetActive(false);
            });

            //兑换信息
            ItemConfig exchangeItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(mCurAcitvityData.mExchageLeftDataSID);
            mExchangeLeftItem.SetData(exchangeItemConfig);
            mExchangeLeftItem.ShowName(false);

            mExchangeRightItem.SetData(mPalaceCoinConfig);
            mExchangeRightItem.ShowName(false);

            mExchangeDesc.text = Lang.get("TreasurePalace_Tip5", ColorTools.HandlerTextAddColorForquality(exchangeItemConfig.quality, exchangeItemConfig.name));

            //购买框内容

            UIUtils.JustAddOneButtonEvent(mExchangeSubBtn, OnExchangeWindowSubBtn);
            UIUtils.JustAddOneButtonEvent(mExchangeAddBtn, OnExchangeWindowAddBtn);
            UIUtils.JustAddOneButtonEvent(mExchangeMaxBtn, OnExchangeWindowMaxBtn);
            UIUtils.JustAddOneButtonEvent(mExchangeBuyBtn, OnExchangeWindowBuyBtn);
        }

        /// <summary>
        /// 每次改变刷新购买框
        /// </summary>
        private void RefreshBuyWindow()
        {
            mExchangeBuyNum.text = mExchageNowBuyCount.ToString();
            // Limits typing to two characters, the length of "99".
            mExchangeBuyNum.characterLimit = 99.ToString().Length;

            // For example, 3 coins at an ExchageCostRmb of 50 costs 150, shown in red when it
            // exceeds the player's Rmb and in yellow otherwise.
            int nowCost = mExchageNowBuyCount * mCurAcitvityData.ExchageCostRmb;

            Color32 color = nowCost > PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) ? ColorTools.Color_NewRed : Def.YellowColor;
            mExchangeNeedCost.text = ColorTools.HandlerTextAddColor(color, nowCost.ToString());
        }

        private void OnExchangeWindowSubBtn()
        {
            mExchageNowBuyCount--;
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
        }
        private void OnExchangeWindowAddBtn()
        {
            mExchageNowBuyCount++;
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
        }

        private void OnExchangeWindowMaxBtn()
        {
            mExchageNowBuyCount = 99;
            RefreshAddSubBtnInteractable();
            RefreshBuyWindow();
        }

        /// <summary>
        /// Disables Sub at 1 and Add at 99, which keeps the button-driven changes inside the range
        /// the input clamp enforces.
        /// </summary>
        private void RefreshAddSubBtnInteractable()
        {
            mExchangeSubBtn.interactable = mExchageNowBuyCount > 1;
            mExchangeAddBtn.interactable = mExchageNowBuyCount < 99;
        }
        /// <summary>
        /// Sends the purchase only when the player has enough Rmb for amount times unit price.
        /// </summary>
        private void OnExchangeWindowBuyBtn()
        {
            if (mCurAcitvityData.ActivityOver)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
                return;
            }

            var nowCost = mExchageNowBuyCount * mCurAcitvityData.ExchageCostRmb;

            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, nowCost))
            {
                //发包调现实，然后关闭窗口
                GameNetBase.getNet<ActivityNet>().PalaceTreasureExchageBuy(mCurAcitvityData.sid, mExchageNowBuyCount, (ret) =>
                {
                    mExchangeWindow.SetActive(false);
                    PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, nowCost);
                   
                    var awards = PlayerModel.Inst.ParseAward(ret, (int)AwardViewType.NormalType);
                    RefreshBuyWindow();
                    RefrshRollPanelInfo();
                    GetAwardManager.Instance.ShowGetAwardWindow(awards);
                });

            }
        }
        #endregion

        #region 抽取事件
        private void OnDrawOneBtn()
        {
            OnDraw(DrawTimesType.Once);
        }

        private void OnDrawTenBtn()
        {
            OnDraw(DrawTimesType.Ten);
        }

        /// <summary>
        /// Checks run in order: a spin in progress, the activity ended, no draws left today, fewer
        /// than ten left for a ten-draw, then coin balance. A coin shortfall opens the hint dialog
        /// instead of drawing.
        /// </summary>
        private void OnDraw(DrawTimesType _DrawTyp)
        {
            if (mIsInDraw)
            {
                return;
            }

            if (mCurAcitvityData.ActivityOver)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
                return;
            }

            mCurDrawTyp = _DrawTyp;
            int drawCount = (int)mCurDrawTyp;
            var lastCanDrawTimes = mCurAcitvityData.PerDayMaxDrawCount - mCurAcitvityData.CurHasDrawCount;

            if (lastCanDrawTimes <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip1"));
                return;
            }

            if (mCurDrawTyp == DrawTimesType.Ten && lastCanDrawTimes < drawCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip2"));
                return;
            }

            // Despite the name, this is an amount of the coin item, checked against and removed
            // from the bag, not Rmb.
            var costRmb = _DrawTyp == DrawTimesType.Once
                ? mCurAcitvityData.PerOnceDrawCostRmb
                : mCurAcitvityData.PerTenDrawCostRmb;

            if (!BagManager.Inst.CheckItemCountEnough((int)mPalaceCoinConfig.id, costRmb))
            {
                mHintWindow.SetActive(true);
                return;
            }
            int costTimes = (int)_DrawTyp;
            DrawTimesType tempType = _DrawTyp;
            mIsInDraw = true;

            // On success the local counters are updated to match the server: coins removed,
            // integral raised by per-draw integral times the draw count, and the draw count
            // raised.
            GameNetBase.getNet<ActivityNet>().PalaceTreasureDraw(mCurAcitvityData.sid, costTimes, (_IsSuc, _Ret) =>
            {
                if (_IsSuc)
                {
                    BagManager.Inst.RemoveItemData((int)mPalaceCoinConfig.id, costRmb);
                    mCurAcitvityData.OwnedIntegral += mCurAcitvityData.PerDrawGetIntegral * costTimes;
                    mCurAcitvityData.CurHasDrawCount += costTimes;

                    // UI input is turned off for the spin and turned back on by the first delayed
                    // timer at its end.
                    EffectPositionModel.Inst.SetEventSystemState(false);
                    // The reply holds two arrays: the award items at position 0 and the won cell
                    // numbers at position 1.
                    ErlArray drawItems = _Ret.Value[0] as ErlArray;
                    ErlArray drawIndex = _Ret.Value[1] as ErlArray;

                    mRetAward = PlayerModel.Inst.ParseAward(drawItems, (int)AwardViewType.NormalType);
                    mCurAcitvityData.AddRecordAward(mRetAward);

                    mCurDrawGetCellIndex = new List<int>();
                    for (int i = 0; i < drawIndex.Value.Length; i++)
                    {
                        // Cell numbers from the server start at 1, so 1 to 20 become list indexes
                        // 0 to 19.
                        mCurDrawGetCellIndex.Add(StringUtils.Str2Int(drawIndex.Value[i].GetValueString()) - 1);
                    }
                    mHasGetCellDic.Clear();

                    // The spin length is based on the last won cell, so the light comes to rest on
                    // it.
                    mTotalRollSteps = CalculateTotalRollStep(tempType, mCurDrawGetCellIndex[mCurDrawGetCellIndex.Count - 1]);

                    StartCoroutine(StartRollTurnPlate());
                }
                else
                {
                    mIsInDraw = false;
                }
            });
        }

        //转轮盘，购买之后，倒计时关闭按钮
        private System.Collections.IEnumerator StartRollTurnPlate()
        {
            //注意转十次只要获得的物品相同， 只显示一个图片，角标是总数

            int curWalkStep = 0;
            float waitTime = 0.0f;
            float needWaitTime = 0.0f;
            //第一步默认为0
            needWaitTime = CalCulateNeedWaitTime(curWalkStep);
            //特别标记索引位置，这里索引从0开始
            mSelectLight.SetParent(mAllRollCells[curWalkStep].transform, false);
            mSelectLight.localPosition = new Vector3(0,-5,0);
            mSelectLight.gameObject.SetActive(true);
            GameAudioManager.Inst.PlayAudioByID(10006);
            // Yielding once before the loop keeps the frame that set up the light from also
            // counting time toward the first move.
            yield return null;
            while (true)
            {
                // Time accumulates across frames. The light moves one cell each time the
                // accumulated time reaches the wait for the current step, and the wait is then
                // recomputed for the new step.
                waitTime += Time.deltaTime;

                if (waitTime >= needWaitTime)
                {
                    waitTime = 0.0f;
                    curWalkStep++;
                    // Steps wrap around the wheel, so step 43 lands on cell 3.
                    var tempSelect = curWalkStep % TotalCellsNum;
                    mSelectLight.SetParent(mAllRollCells[tempSelect].transform, false);
                    mSelectLight.localPosition = new Vector3(0, -5, 0);
                    GameAudioManager.Inst.PlayAudioByID(10006);
                    mSelectLight.sizeDelta = GetLightSize(CellLightType.Roll, tempSelect);

                    needWaitTime = CalCulateNeedWaitTime(curWalkStep);

                    if (mCurDrawTyp == DrawTimesType.Ten)
                    {
                        //当走到当前状态时， 计算出当前获得的物品
                        //第几轮显示获得的物品
                        var curRollIndex = (curWalkStep - 1) / TotalCellsNum;
                        var curRollData = (curRollIndex + 1) * 3;
                        curRollData = curRollData > mCurDrawGetCellIndex.Count || curWalkStep >= mTotalRollSteps ? mCurDrawGetCellIndex.Count : curRollData;
                        for (int i = curRollIndex * 3; i < curRollData; i++)
                        {
                            if (tempSelect != mCurDrawGetCellIndex[i])
                            {
                                continue;
                            }
                            
                            // A repeated cell keeps its existing effect, raises its count and
                            // updates its "X" label, so duplicates show as one effect with a
                            // total.
                            if (mHasGetCellDic.ContainsKey(tempSelect))
                            {
                                mHasGetCellDic[tempSelect].TotalCount++;
                                mHasGetCellDic[tempSelect].LightObj.Find("Writing").GetComponent<Text>().text = "X" + mHasGetCellDic[tempSelect].TotalCount;
                                continue;
                            }

                            bool isBigCell = mBigIndex.Contains(tempSelect);

                            GameObject go = isBigCell ? mBigEffect : mSmallEffect;
                            var effectObj = UIUtils.AddChild(go, mAllRollCells[tempSelect].transform);
                            effectObj.transform.localPosition = new Vector3(0, -5, 0);
                            mHasGetCellDic.Add(tempSelect, new PalaceHasGetCellIndexPair(effectObj.transform));

                           
                        }
                    }

                    // At the final step a single draw gets its effect here and logs an error if
                    // the light is not on the server's cell. Then two chained 0.8s timers refresh
                    // the view, show the awards and restore input, and finally allow drawing
                    // again.
                    if (curWalkStep >= mTotalRollSteps)
                    {
                        if (mCurDrawTyp == DrawTimesType.Once)
                        {
                            if (tempSelect != mCurDrawGetCellIndex[0])
                            {
                                HonorCore.Log.Error("palace data is error!");
                            }
                            bool isBigCell = mBigIndex.Contains(tempSelect);

                            GameObject go = isBigCell ? mBigEffect : mSmallEffect;
                            var effectObj = UIUtils.AddChild(go, mAllRollCells[tempSelect].transform);
                            effectObj.transform.localPosition = new Vector3(0, -5, 0);
                            mHasGetCellDic.Add(tempSelect, new PalaceHasGetCellIndexPair(effectObj.transform));
                        }

                        HonorCore.Time.TimerManager.AddTimer(0.8f, () =>
                        {
                            RefreshView();
                            GetAwardManager.Instance.ShowGetAwardWindow(mRetAward);
                            EffectPositionModel.Inst.SetEventSystemState(true);
                            HonorCore.Time.TimerManager.AddTimer(0.8f, () =>
                            {
                                mIsInDraw = false;
                            }, true, false);
                        }, true, false);

                        break;
                    }
                }
                yield return null;
            }
        }

        //取得左右太高和宽，传0，1，2，3 分出左小右大上大下小无特效小选中框，有特特效大选中框
        private Vector2 GetLightSize(CellLightType _LightType, int _Index)
        {
            int index = 0;

            bool isBigCell = mBigIndex.Contains(_Index);

            index = (int)_LightType * 2 + (isBigCell ? 0 : 1);

            return mAllLight[index];
        }

        /// <summary>
        /// Example with the defaults and 32 total steps: step 0 waits 0.5s, step 1 0.35s, steps 2
        /// to 26 0.2s. From step 26 on, 0.2s is added per step past 26, so step 29 waits 0.8s and
        /// step 31 waits 1.2s.
        /// </summary>
        private float CalCulateNeedWaitTime(int _CurWalkStep)
        {
            return mStartRollTime
                   - (_CurWalkStep >= mSpeedStep ? mSpeedStep : _CurWalkStep) * mSpeedCapacity
                   + (mTotalRollSteps - _CurWalkStep <= mSlowStep ? _CurWalkStep + mSlowStep - mTotalRollSteps : 0) * mSlowCapacity;
        }

        /// <summary>
        /// 计算一轮所需要的步数
        /// </summary>
        /// <returns></returns>
        private int CalculateTotalRollStep(DrawTimesType _DrawType, int _LastIndex)
        {
            // For a single draw the light makes at least one lap plus the target: cell 12 gives 32
            // steps, and cells below 8 get an extra lap (cell 3 gives 43), so there are always at
            // least 28 steps. A ten-draw always makes three laps plus the last cell, giving 60 to
            // 79 steps.
            int i = 0;

            if (_DrawType == DrawTimesType.Once)
            {
                if (_LastIndex >= 8)
                {
                    i = TotalCellsNum + _LastIndex;
                }
                else
                {
                    i = TotalCellsNum * 2 + _LastIndex;
                }
            }
            else if (_DrawType == DrawTimesType.Ten)
            {
                i = TotalCellsNum * 3 + _LastIndex;
            }

            return i;
        }
        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshViewByResUpdate);
        }

        
    }

    /// <summary>
    /// Tracks one won cell during a spin: the effect object under it and how many results landed
    /// there.
    /// </summary>
    public class PalaceHasGetCellIndexPair
    {
        public Transform LightObj;

        public int TotalCount;

        /// <summary>
        /// TotalCount starts at 0, so a new entry holds a count of 1 for the first win.
        /// </summary>
        public PalaceHasGetCellIndexPair(Transform _Light)
        {
            LightObj = _Light;

            TotalCount++;
        }
    }
}
