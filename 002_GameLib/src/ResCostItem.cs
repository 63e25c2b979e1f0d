/*
 * Shows one requirement row: a building queue with a live countdown, an item cost with an optional
 * buy button, a prerequisite building level with a goto button, or plain coloured text. OnAwake
 * looks up the icon, the text and three buttons, and hides the buttons. Each Init method then
 * configures one of those modes. The two InitUpgradeData overloads store the queue item and
 * register BuildingOnTimer, which rebuilds the text from the cached title plus the remaining time
 * and swaps the goto and free buttons. OnDestroy removes that timer.
 */
using HonorFore.App;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class ResCostItem : MonoSwitch
    {
        private AorRawImage mIconRawImage;
        private AorImage mIconImage;
        private UnityEngine.UI.Text mDisplayWriting;
        private AorButton mGotoBtn;
        private AorButton mFreeBtn;
        private AorButton mBuyBtn;

        /// <summary>
        /// The queue item shared with the queue manager. BuildingOnTimer and OnFreeBtn read its
        /// LeftTime live.
        /// </summary>
        private MSGQueueItemData mUpgradeData;
        /// <summary>
        /// Text prefix cached by InitUpgradeData, so each tick only appends the remaining time.
        /// </summary>
        private string mUpgradedingTitle;
        private ItemData mItemData;

        public override void OnAwake()
        {
            base.OnAwake();

            mIconRawImage = transform.Find("Icon").GetComponent<AorRawImage>();
            mDisplayWriting = transform.Find("Writing").GetComponent<UnityEngine.UI.Text>();
            mGotoBtn = transform.Find("Writing/Btn").GetComponent<AorButton>();
            mGotoBtn.transform.gameObject.SetActive(false);
            mFreeBtn = transform.Find("Writing/FreeBtn").GetComponent<AorButton>();
            mFreeBtn.transform.gameObject.SetActive(false);
            // The buy button is optional in the prefab: when the child is missing, ?. leaves
            // mBuyBtn null.
            mBuyBtn = transform.Find("Writing/buyBtn")?.GetComponent<AorButton>();//默认隐藏
            mBuyBtn?.gameObject.SetActive(false);

            mDisplayWriting.GetComponent<ContentSizeFitter>().enabled = true;
        }

        public void InitUpgradeData(MSGQueueItemData _UpgradeData)
        {
            // Turns off the ContentSizeFitter that OnAwake enabled, so the text stops resizing to
            // its content while the countdown changes.
            mDisplayWriting.GetComponent<ContentSizeFitter>().enabled = false;

            mUpgradeData = _UpgradeData;
            mIconRawImage.gameObject.SetActive(false);

            BuildingItemData buildingItemData = BuildingManager.Inst.GetMatchBuildingModel(mUpgradeData.SID);
            // With no building model the method logs and returns before the timer and the button
            // listeners are added, so both buttons stay hidden as OnAwake left them.
            if (buildingItemData == null)
            {
                HonorCore.Log.Error(GetType().Name, "InitUpgradeData buildingItemData is null,id=" + mUpgradeData.SID);
                return;
            }

            bool isInUpgrade = buildingItemData.IsInUpgrade();
            // During an upgrade at level 5 the title reads "Name(5→6)," followed by the time.
            // Otherwise it is the level label, the name and the dismantle text.
            if (isInUpgrade)
            {
                mUpgradedingTitle = buildingItemData.GetName() + "(" + buildingItemData.LV + "→" + (buildingItemData.LV + 1) + "),";
                mDisplayWriting.text = mUpgradedingTitle + TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
            }
            else
            {
                mUpgradedingTitle = Lang.get("Common_Level_4", buildingItemData.LV) + buildingItemData.GetName() + Lang.get("BuildingDismantle_InDismantle");
                mDisplayWriting.text = mUpgradedingTitle + TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);
            }

            // Starts the per-tick refresh. OnDestroy removes it.
            HonorCore.Time.TimerManager.AddTimer(1, BuildingOnTimer, false);
            int leftTime = mUpgradeData.LeftTime;
            // The free button appears only for BuildingUpgrade queues whose LeftTime is at or
            // below VipCanFreeSpeedTime. With a threshold of 300, a LeftTime of 240 gives green
            // text and the free button; 400 gives red text and the goto button.
            if (_UpgradeData.QueueType == MSGQueueType.BuildingUpgrade && leftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                mDisplayWriting.color = ColorTools.Color_NewGreen;
                mGotoBtn.gameObject.SetActive(false);
                mFreeBtn.gameObject.SetActive(true);
            }
            else
            {
                mDisplayWriting.color = ColorTools.Color_NewRed;
                mGotoBtn.gameObject.SetActive(true);
                mFreeBtn.gameObject.SetActive(false);
                mGotoBtn.gameObject.SetActive(true);
            }

            // In this overload the goto button guides the player to the building.
            mGotoBtn.onClick.AddListener(OnUpgradeGotoBtn);
            mFreeBtn.onClick.AddListener(OnFreeBtn);
        }
        /// <summary>
        /// Same as the other overload, but the goto button runs the caller's callback instead of
        /// guiding to the building. A missing building model is logged and the method returns.
        /// </summary>
        public void InitUpgradeData(MSGQueueItemData _UpgradeData, UnityEngine.Events.UnityAction _BtnCallBack)
        {
            mDisplayWriting.GetComponent<ContentSizeFitter>().enabled = false;

            mUpgradeData = _UpgradeData;
            mIconRawImage.gameObject.SetActive(false);

            BuildingItemData buildingItemData = BuildingManager.Inst.GetMatchBuildingModel(mUpgradeData.SID);
            if (buildingItemData == null)
            {
                HonorCore.Log.Error(GetType().Name, "InitUpgradeData buildingItemData is null,id=" + mUpgradeData.SID);
                return;
            }

            bool isInUpgrade = buildingItemData.IsInUpgrade();
            if (isInUpgrade)
            {
                StringBuilder s = new StringBuilder();
                s.Append(buildingItemData.GetName());
                s.Append("(");
                s.Append(buildingItemData.LV);
                s.Append("→");
                s.Append(buildingItemData.LV + 1);
                s.Append("),");
                // The title is taken before the time is appended, so it matches the prefix the
                // other overload caches for BuildingOnTimer.
                mUpgradedingTitle = s.ToString();
                s.Append(TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime));
                mDisplayWriting.text = s.ToString();
            }
            else
            {
                StringBuilder s = new StringBuilder();
                s.Append(Lang.get("Common_Level_4", buildingItemData.LV));
                s.Append(buildingItemData.GetName());
                s.Append(Lang.get("BuildingDismantle_InDismantle"));
                mUpgradedingTitle = s.ToString();
                s.Append(TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime));
                mDisplayWriting.text = s.ToString();
            }

            HonorCore.Time.TimerManager.AddTimer(1, BuildingOnTimer, false);
            int leftTime = mUpgradeData.LeftTime;
            if (_UpgradeData.QueueType == MSGQueueType.BuildingUpgrade && leftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                mDisplayWriting.color = ColorTools.Color_NewGreen;
                mGotoBtn.gameObject.SetActive(false);
                mFreeBtn.gameObject.SetActive(true);
            }
            else
            {
                mDisplayWriting.color = ColorTools.Color_NewRed;
                mGotoBtn.gameObject.SetActive(true);
                mFreeBtn.gameObject.SetActive(false);
                mGotoBtn.gameObject.SetActive(true);
            }

            // The caller's callback replaces OnUpgradeGotoBtn as the goto action.
            mGotoBtn.onClick.AddListener(_BtnCallBack);
            mFreeBtn.onClick.AddListener(OnFreeBtn);
        }

        public void InitWritingAndHint(string _ShowString, bool _HintState)
        {
            // Uses a fixed icon. A true hint colours the text purple; false colours it red.
            mIconRawImage.LoadImage("Texture/Building/button_architecture_extension_02");

            mDisplayWriting.text = ColorTools.HandlerTextAddColor(_HintState ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, _ShowString);
            mGotoBtn.gameObject.SetActive(false);
        }
        public void InitWritingString(string _ShowString)
        {
            mDisplayWriting.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, _ShowString);
            mGotoBtn.gameObject.SetActive(false);
        }
        public void InitCostData(ItemData data, bool isShowBuyBtn = true)
        {
            mItemData = data;
            mGotoBtn.gameObject.SetActive(false);

            mIconRawImage.LoadImage(mItemData.baseData.alphaIcon);
            mIconRawImage.transform.localScale = new Vector3(0.67f, 0.67f);

            // Purple when the bag holds enough of the item, red otherwise. The displayed number is
            // the required count, formatted.
            mDisplayWriting.text = ColorTools.HandlerTextAddColor(BagManager.Inst.CheckItemCountEoungh(mItemData, false) ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, GameUtils.NumToFormatString(mItemData.count));

            if (mBuyBtn == null)
            {
                return;
            }
            // Shown only when the caller allows it and the bag lacks enough; clicking it opens the
            // mall shop.
            mBuyBtn.gameObject.SetActive(isShowBuyBtn && !BagManager.Inst.CheckItemCountEoungh(mItemData, false));//~前置判断isShowBuyBtn<20240213 추가>
            mBuyBtn.onClick.AddListener(() => { ShopMallModel.Inst.OpenPanel(Def.ShopType.Mall); });
        }
        public void InitCostData(ItemData data, bool isMeet, bool isShowBuyBtn = true)
        {
            mItemData = data;
            mGotoBtn.gameObject.SetActive(false);

            mIconRawImage.LoadImage(mItemData.baseData.alphaIcon);
            mIconRawImage.transform.localScale = new Vector3(0.67f, 0.67f);

            // This overload uses mBuyBtn without a null check, so it needs a prefab that has the
            // buy button. isMeet comes from the caller rather than from the bag.
            mBuyBtn.gameObject.SetActive(isShowBuyBtn && !isMeet);//~+isShowBuyBtn<20240213 추가>

            mDisplayWriting.text = ColorTools.HandlerTextAddColor(isMeet ? ColorTools.Color_NewPurple : ColorTools.Color_NewRed, GameUtils.NumToFormatString(mItemData.count));
            mBuyBtn.onClick.AddListener(() => { ShopMallModel.Inst.OpenPanel(Def.ShopType.Mall); });
        }

        public void InitPrecondition(string _PreBuildingName, int _PreconditionLV, bool state, HonorCore.Misc.CallBack _GotoCallBack)
        {
            // SetNativeSize runs once the texture has loaded, and the 0.67 scale below is then
            // applied on top of the native size.
            mIconRawImage.LoadImage("Texture/Building/icon_Imperial_City_01", (image) =>
            {
                image.SetNativeSize();
            });
            mIconRawImage.transform.localScale = new Vector3(0.67f, 0.67f);
            // The goto button is shown only when the precondition is unmet. A click plays the UI
            // click sound, then runs the callback if one was given.
            mGotoBtn.gameObject.SetActive(!state);
            mGotoBtn.onClick.AddListener(() =>
            {
                GameAudioManager.Inst.PlayAudioByID((long)AudioId.UIClick);
                _GotoCallBack?.Invoke();
            });
            mDisplayWriting.text = ColorTools.HandlerTextAddColor(state ? ColorTools.Color_NewGreen : ColorTools.Color_NewRed, _PreBuildingName + " " + Lang.get("Common_Level_4", _PreconditionLV));
        }

        private void BuildingOnTimer()
        {
            // Re-reads LeftTime from the shared queue item on every tick, so the text and the
            // buttons follow the queue without another Init call.
            mDisplayWriting.text = mUpgradedingTitle + TimeUtils.ConvertSecondSTo_h_m_s(mUpgradeData.LeftTime);

            if (mUpgradeData.QueueType == MSGQueueType.BuildingUpgrade && mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                mGotoBtn.gameObject.SetActive(false);
                mFreeBtn.gameObject.SetActive(true);

                mDisplayWriting.color = ColorTools.Color_NewGreen;
            }
            else
            {
                mGotoBtn.gameObject.SetActive(true);
                mFreeBtn.gameObject.SetActive(false);

                mDisplayWriting.color = ColorTools.Color_NewRed;
            }
        }

        private void OnUpgradeGotoBtn()
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.CheckBuildingBuild);
            // The SID is a long, cast through int to the BuildingSID enum.
            BuildingSID buildingSID = (BuildingSID)(int)mUpgradeData.SID;
            FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction(buildingSID);
        }

        private void OnFreeBtn()
        {
            // Rechecks the threshold at click time. If LeftTime is still within it, NeedTime on
            // the shared queue item is set to 0; otherwise the click has no effect.
            if (mUpgradeData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                mUpgradeData.NeedTime = 0;
            }
        }

        protected override void OnDestroy()
        {
            // Removes the countdown timer registered by InitUpgradeData.
            HonorCore.Time.TimerManager.RemoveTimer(BuildingOnTimer);
        }

    }
}
