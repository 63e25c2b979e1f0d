/*
 * Shows a barracks or invalides building in a quick-queue list: its icon, name, level, a coloured
 * status line and, while recruiting or treating, a countdown bar. InitData looks up the building
 * from its SID through BuildingManager and then calls RefreshState, which can be called again
 * later to redraw just the status. RefreshState takes the status from BarracksModel or
 * InvalidesModel and starts or stops the one-second OnTimer to match. OnDestroy removes the timer.
 * Any other SID leaves the status unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorCore.Time;

namespace GameLib
{
    public class MilitaryQuickQueueItem : MonoSwitch
    {
        AorRawImage mMilitaryIcon;
        AorImage selectFrameImage;
        
        Text mMilitaryName;
        AorText mTextLv;
        Text mMilitaryDescr;
        Text mNeedTime;
        Slider mNextLVCostTime;
        Text mNextLVCostWriting;
        
        /// <summary>
        /// Set by InitData; RefreshState switches on it.
        /// </summary>
        public BuildingSID ThisBuildingSID;
        
        BuildingItemData mThisBuildingItemData;
        /// <summary>
        /// Queue entry of the running recruit or treatment. It is not cleared when that action
        /// ends, but the timer that reads it is removed.
        /// </summary>
        MSGQueueItemData mMSGQueueItemData = null;
        
        public override void OnAwake()
        {
            selectFrameImage = transform.Find("BuildingIcon").GetComponent<AorImage>();
            
            mMilitaryIcon = transform.Find("BuildingIcon/InnerIcon").GetComponent<AorRawImage>();
            mMilitaryName = transform.Find("Name").GetComponent<Text>();
            mTextLv = transform.Find("Lv").GetComponent<AorText>();
            mMilitaryDescr = transform.Find("Descr").GetComponent<Text>();
            mNextLVCostTime = transform.Find("Progress").GetComponent<Slider>();
            mNextLVCostWriting = mNextLVCostTime.transform.Find("text_leftTime").GetComponent<Text>();
        }

        public void InitData(BuildingSID _BuildingSID)
        {
            ThisBuildingSID = _BuildingSID;
            mThisBuildingItemData = BuildingManager.Inst.GetMatchBuildingModel(ThisBuildingSID);
            mMilitaryIcon.LoadImage(mThisBuildingItemData.GetIcon());
            mMilitaryName.text = mThisBuildingItemData.GetName();
            mTextLv.text = Lang.get("Common_Level_4", mThisBuildingItemData.LV);
            RefreshState();
        }

        /// <summary>
        /// true loads the chosen frame; false loads the blue frame.
        /// </summary>
        public void OnValueChanged(bool state)
        {
            selectFrameImage.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB",state ? "btn_frame_choose" : "btn_frame_blue");
        }

        public void RefreshState()
        {
            switch (ThisBuildingSID)
            {
                case BuildingSID.Barrack:
                    // True when CanRecruitNum is above zero. It matters only in the Idel branch,
                    // where it picks the call text over the idle text.
                    bool IsRecruitFinish = BarracksModel.Inst.Data.CanRecruitNum > 0;
                    switch (BarracksModel.Inst.RecruitType)
                    {
                        case BarrackRecruitType.InRecruit:
                            mNextLVCostTime.gameObject.SetActive(true);
                            mMilitaryDescr.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewOrange, Lang.get("InRecruit"));
                            // The entry is fetched before OnTimer runs so that the bar is drawn at
                            // once, and it is then refreshed every second.
                            mMSGQueueItemData = BarracksModel.Inst.GetQueueBarracks;

                            OnTimer();
                            TimerManager.AddTimer(1, OnTimer);
                            break;

                        case BarrackRecruitType.WaitHavest:
                            // Each branch that is not running removes the timer, so an earlier
                            // recruit or treatment stops redrawing the hidden bar.
                            TimerManager.RemoveTimer(OnTimer);
                            mNextLVCostTime.gameObject.SetActive(false);
                            mMilitaryDescr.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("CanRecruit_1"));
                            break;

                        case BarrackRecruitType.Idel:
                            mNextLVCostTime.gameObject.SetActive(false);
                            if (IsRecruitFinish)
                            {
                                TimerManager.RemoveTimer(OnTimer);
                                mMilitaryDescr.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("CanCall"));
                            }
                            else
                            {
                                TimerManager.RemoveTimer(OnTimer);
                                mMilitaryDescr.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("MSGQueue_Idle"));
                            }
                            break;
                    }
                    break;

                case BuildingSID.Invalides:
                    bool IsTreatment = InvalidesModel.Inst.IsTreatment;
                    bool IsTreatFinish = InvalidesModel.Inst.Data.CanTreatNum > 0;
                    // The bar is visible exactly while treating. Otherwise a positive CanTreatNum
                    // shows the treat text, and zero or less shows the idle text.
                    mNextLVCostTime.gameObject.SetActive(IsTreatment);
                    if (IsTreatment)
                    {
                        mMilitaryDescr.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewOrange, Lang.get("MSGQueue_InTreatMent"));
                        mMSGQueueItemData = InvalidesModel.Inst.GetQueueInvalides;

                        OnTimer();
                        TimerManager.AddTimer(1, OnTimer);
                    }
                    else if (IsTreatFinish)
                    {
                        TimerManager.RemoveTimer(OnTimer);
                        mMilitaryDescr.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("CanTreat"));
                    }
                    else
                    {
                        TimerManager.RemoveTimer(OnTimer);
                        mMilitaryDescr.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("MSGQueue_Idle"));
                    }
                    break;
            }
        }

        void OnTimer()
        {
            // Returns without drawing when no queue entry has been set.
            if (mMSGQueueItemData == null)
                return;

            mNextLVCostWriting.text = TimeUtils.GetTimeFormatExtra(mMSGQueueItemData.LeftTime);
            // The bar holds the fraction already done: OriginNeedTime 300 and LeftTime 60 give
            // 0.8. At zero or below, the timer removes itself.
            mNextLVCostTime.value = 1 - (float)mMSGQueueItemData.LeftTime / mMSGQueueItemData.OriginNeedTime;

            if (mMSGQueueItemData.LeftTime <= 0)
            {
                TimerManager.RemoveTimer(OnTimer);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
        }
    }
}
