/*
 * Shows one city building in a quick-queue list: its icon, name and level text and, while it is
 * upgrading or being dismantled, a live countdown with a progress bar. OnAwake must run first
 * because InitData and OnTimer use the child widgets it caches by path. InitData chooses between a
 * fixed upgrade-time label and a queue entry from MSGQuequeManager, which OnTimer redraws once per
 * second through TimerManager. The timer is removed when the countdown reaches zero, when InitData
 * sees an idle building, and in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorCore.Time;

namespace GameLib
{
    public class CityQuickQueueBuildingItem : MonoSwitch
    {
        AorRawImage iconBg;
        AorRawImage mBuildingIcon;
        AorImage frameImage;

        Text mBuildingName;
        Text mCurLV;
        Text mNextLV;
        Text mNeedTime;
        Slider mNextLVCostTime;
        Text mNextLVCostWriting;
        
        GameObject mArrow;
        
        public BuildingAreaItemData ThisBuildingAreaItemdata;
        /// <summary>
        /// Queue entry for the running upgrade or dismantle. OnTimer reads it on every tick, and
        /// InitData fetches it only while one of those actions is active.
        /// </summary>
        MSGQueueItemData mMSGQueueItemData = null;
        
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
        }

        public void InitData(BuildingAreaItemData _BuildingAreaItemData)
        {
            ThisBuildingAreaItemdata = _BuildingAreaItemData;

            mBuildingIcon.LoadImage(ThisBuildingAreaItemdata.BuildingItemData.GetIcon());

            var IsInUpgrade = ThisBuildingAreaItemdata.BuildingItemData.IsInUpgrade();
            var IsInDismantle = ThisBuildingAreaItemdata.BuildingItemData.IsInDismantle();

            mBuildingName.text = ThisBuildingAreaItemdata.BuildingItemData.GetName();
            
            // While upgrading, the current and next level go in separate labels, so LV 5 shows
            // level 5 and a green level 6. Otherwise the next-level label is emptied and a green
            // suffix is appended instead: the unlock text at LV 0, the upgrade text when
            // IsCanPromoteLV is true, and nothing otherwise.
            if (IsInUpgrade)
            {
                mCurLV.text = Lang.get("Common_Level_4",ThisBuildingAreaItemdata.BuildingItemData.LV.ToString());
                mNextLV.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("Common_Level_4", ThisBuildingAreaItemdata.BuildingItemData.LV + 1));
            }
            else
            {
                mCurLV.text = Lang.get("Common_Level_4", ThisBuildingAreaItemdata.BuildingItemData.LV.ToString()) +
                    ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, ThisBuildingAreaItemdata.BuildingItemData.LV == 0
                                                                                ? Lang.get("BuildingUpgrade_CanUnlock")
                                                                                : (ThisBuildingAreaItemdata.BuildingItemData.IsCanPromoteLV()
                                                                                    ? Lang.get("BuildingUpgrade_CanUpgrade")
                                                                                    : ""));
                mNextLV.text = "";
            }

            mArrow.SetActive(IsInUpgrade);
            
            // The entry is looked up by building SID and by the queue type of the running action.
            // OnTimer is called once before the timer is added so that the bar and label are
            // filled at once rather than after the first second.
            if (IsInUpgrade || IsInDismantle)
            {
                mMSGQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(ThisBuildingAreaItemdata.BuildingItemData.SID,
                    IsInUpgrade ? MSGQueueType.BuildingUpgrade : MSGQueueType.BuildingDismantle);

                OnTimer();

                mNextLVCostTime.gameObject.SetActive(true);
                TimerManager.AddTimer(1f, OnTimer);
                
                mNeedTime.text = "";
            }
            else
            {
                // Removing the timer here stops ticks left from an earlier InitData call on this
                // row from redrawing a hidden bar. The label shows the buffed upgrade duration
                // instead.
                TimerManager.RemoveTimer(OnTimer);
                mNextLVCostTime.gameObject.SetActive(false);
                mNeedTime.text = TimeUtils.ConvertSecondSTo_h_m_s(ThisBuildingAreaItemdata.BuildingItemData.GetUpgradeTimeAfterBuff());
            }
        }

        public void OnItemClick(bool state)
        {
            frameImage.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", state ? "btn_frame_choose" : "btn_frame_blue");
            iconBg.LoadImage(state ? "Texture/MilitaryQuickQueue/btn_page_city_02" : "Texture/MilitaryQuickQueue/btn_page_city_01");
        }

        void OnTimer()
        {
            // The bar holds the fraction already done. With OriginNeedTime 120 and LeftTime 30 it
            // is 1 - 30/120 = 0.75, and at zero or below the timer removes itself.
            mNextLVCostWriting.text = TimeUtils.ConvertSecondSTo_h_m_s(mMSGQueueItemData.LeftTime);
            mNextLVCostTime.value = 1 - (float)mMSGQueueItemData.LeftTime / mMSGQueueItemData.OriginNeedTime;

            if (mMSGQueueItemData.LeftTime <= 0)
            {
                TimerManager.RemoveTimer(OnTimer);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unregisters so TimerManager stops calling into a destroyed row.
            TimerManager.RemoveTimer(OnTimer);
        }
    }
}
