/*
 * Shows one technology in the queue: its icon, name and level, plus either a live countdown bar
 * while it upgrades or the upgrade time otherwise. OnAwake finds the child widgets and subscribes
 * to the global TechnologyItemSelect event, so every item re-checks its highlight when a selection
 * is broadcast. InitData binds the data and, while the technology is upgrading, registers OnTimer.
 * OnDestroy removes both the timer and the event handler.
 */
using System;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TechnologyQueueItem : MonoSwitch
    {
        private AorRawImage iconBg;
        private AorRawImage mBuildingIcon;
        private AorImage frameImage;
        private Text mBuildingName;
        private Text mCurLV;
        private Text mNextLV;
        private Text mNeedTime;

        private Slider mNextLVCostTime;
        private Text mNextLVCostWriting;
        private GameObject mArrow;
        /// <summary>
        /// Stays null until InitData runs, and SelectItem ignores broadcasts while it is null.
        /// </summary>
        public TechnologyData ThisTechnologyData;
        private MSGQueueItemData mMSGQueueItemData;

        public override void OnAwake()
        {
            iconBg = transform.Find("BG").GetComponent<AorRawImage>();
            mBuildingIcon = transform.Find("InnerIcon").GetComponent<AorRawImage>();
            frameImage = transform.Find("BuildingIcon").GetComponent<AorImage>();

            mBuildingName = transform.Find("Name").GetComponent<Text>();
            mCurLV = transform.Find("CurLV").GetComponent<Text>();
            mNextLV = transform.Find("NextLV").GetComponent<Text>();
            mNextLVCostTime = transform.Find("Progress").GetComponent<Slider>();
            mNextLVCostWriting = mNextLVCostTime.transform.Find("Label").GetComponent<Text>();
            mNeedTime = transform.Find("NeedTime").GetComponent<Text>();
            mArrow = transform.Find("Arrow").gameObject;
            Main.Inst.GlobalEvent.AddEvent(eName.TechnologyItemSelect, SelectItem);
        }
        void SelectItem(params object[] args)
        {
            // The argument must be a boxed long; a boxed int would throw on this cast. Only the
            // item whose Sid matches is highlighted, and all others are reset.
            long currentSelectLineIndex = (long)args[0];
            if (ThisTechnologyData != null)
            {
                OnItemClick(currentSelectLineIndex == ThisTechnologyData.Sid);
            }
        }
        /// <summary>
        ///初始化排队信息中的科技项目
        /// </summary>
        /// <param name="mTechnologyData"></param>
        public void InitData(TechnologyData mTechnologyData)
        {
            // Clears a timer left from an earlier InitData before rebinding.
            TimerManager.RemoveTimer(OnTimer);
            ThisTechnologyData = mTechnologyData;
            mBuildingIcon.LoadImage(ThisTechnologyData.Config.icon);
            mBuildingName.text = ThisTechnologyData.Config.name;
            mCurLV.text = Lang.get("Common_Level_4", ThisTechnologyData.Lv);
            var isInUpgrade = ThisTechnologyData.IsInUpgrade();
            if (isInUpgrade)
            {
                // While upgrading, shows the current level and then the next level in green with
                // the arrow between them: Lv 3 shows 3, then 4.
                mCurLV.text = Lang.get("Common_Level_4", +ThisTechnologyData.Lv);
                mNextLV.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("Common_Level_4",ThisTechnologyData.Lv+1));
                mArrow.SetActive(true);
            }
            else
            {
                // When not upgrading, a green can-upgrade suffix is added to the level text and
                // the next-level slot is cleared.
                mCurLV.text = Lang.get("Common_Level_4", ThisTechnologyData.Lv) + ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("BuildingUpgrade_CanUpgrade"));
                mNextLV.text = "";
                mArrow.SetActive(false);
            }
           
            if (isInUpgrade)
            {//建造中
                // Progress comes from the model's queue data, not from this technology. OnTimer
                // runs once now so the bar is filled before the first tick.
                mMSGQueueItemData = TechnologyModel.Instance.GetQueueData;
                OnTimer();
                mNextLVCostTime.gameObject.SetActive(true);
                TimerManager.AddTimer(1, OnTimer);
                mNeedTime.text = "";
            }
            else
            {
                TimerManager.RemoveTimer(OnTimer);
                mNextLVCostTime.gameObject.SetActive(false);
                int time = TechnologyModel.Instance.GetUpgradeNeedTime(ThisTechnologyData.Sid, ThisTechnologyData.Lv);
                mNeedTime.text = TimeUtils.GetTimeDesc(time);
            }
        }

        public void OnItemClick(bool state)
        {
            // true shows the chosen frame and the page_02 background; false shows the blue frame
            // and page_01.
            frameImage.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", state ? "btn_frame_choose" : "btn_frame_blue");
            iconBg.LoadImage(state ? "Texture/MilitaryQuickQueue/btn_page_city_02" : "Texture/MilitaryQuickQueue/btn_page_city_01");
        }
        /// <summary>
        /// Unregisters itself when there is no queue data or the time has run out, leaving the last
        /// label and bar value on screen.
        /// </summary>
        void OnTimer()
        {
            if (mMSGQueueItemData == null)
            {
                TimerManager.RemoveTimer(OnTimer);
                return;
            }
            if (mMSGQueueItemData.LeftTime == 0)
            {
                TimerManager.RemoveTimer(OnTimer);
                return;
            }
            mNextLVCostWriting.text = TimeUtils.ConvertSecondSTo_h_m_s(mMSGQueueItemData.LeftTime);
            // Fraction done; the float casts avoid integer division. Example: OriginNeedTime 600
            // and LeftTime 150 give 1 - 0.25 = 0.75.
            mNextLVCostTime.value = 1 - (float)mMSGQueueItemData.LeftTime / (float)(mMSGQueueItemData.OriginNeedTime);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
            Main.Inst.GlobalEvent.RemoveEvent(eName.TechnologyItemSelect, SelectItem);
        }
    }
}
