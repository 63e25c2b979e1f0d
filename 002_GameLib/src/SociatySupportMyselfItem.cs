/*
 * Fills one row of the own-requests list. It picks a yellow or blue bar by IsTec, shows the
 * entry's description and progress text, and sets the slider to the help count out of
 * TotalCanSupportCount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class SociatySupportMyselfItem : MonoSwitch
    {
        private AorText mDesc;
        private AorText mSpeedProgress;
        private Slider mSlider;
        private AorImage mSliImage;
        private SociatySupportMyselfItemData mCurData;

        /// <summary>
        /// Caches child components by path once. Init depends on these references, so a prefab path
        /// change breaks it with a null reference.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mDesc = transform.Find("Desc").GetComponent<AorText>();
            mSpeedProgress = transform.Find("Sld_Progress/SpeedProgress").GetComponent<AorText>();
            mSlider = transform.Find("Sld_Progress").GetComponent<Slider>();
            mSliImage = mSlider.transform.Find("FillArea/Fill").GetComponent<AorImage>();
        }

        /// <summary>
        /// Called again for each data item a reused row displays, so every field is overwritten on
        /// each call. The slider maximum is re-read because the limit can change with attributes.
        /// </summary>
        public void Init(SociatySupportMyselfItemData _Data)
        {
            mCurData = _Data;
            if (mCurData.IsTec)
            {
                mSliImage.LoadImage("Atlas/Common/RGB/Common_RGB", "bar_yellow_01", null, "");
            }
            else
            {
                mSliImage.LoadImage("Atlas/Common/RGB/Common_RGB", "bar_blue_01", null, "");
            }
            string desc;
            mCurData.IsLVupDesc(out desc);
            mDesc.text = desc;
            mSpeedProgress.text = mCurData.Progress;
            mSlider.maxValue = SociatySupportModel.Inst.TotalCanSupportCount;
            mSlider.value = mCurData.HasHelpCount;
        }
    }
}
