/*
 * Slides a side panel in and out. Each tab button calls ChangeBtnState, which slides the panel to
 * anchored x -411 over 0.6 seconds and moves the hide button onto the pressed tab. The hide button
 * slides it to x -848. mIsShow changes only in the tween's completion callback, so a second click
 * during a running tween starts another tween.
 */
using HonorFore.App;
using DG.Tweening;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class MainLeftView : MonoSwitch
    {
        AorButton mPanelHideBtn;
        RectTransform mRectTransform;
        AorButton mBuildingBtn;
        AorButton mOrdnanceBtn;
        AorButton mFormationBtn;
        /// <summary>
        /// True only after the show tween completes; false again only after the hide tween
        /// completes.
        /// </summary>
        bool mIsShow = false;
        protected override void OnStart()
        {
            base.OnStart();
            mRectTransform = GetComponent<RectTransform>();
            mPanelHideBtn = transform.Find("TabBtnS/HintBtn").GetComponent<AorButton>();
            mBuildingBtn = transform.Find("TabBtnS/BuildingBtn").GetComponent<AorButton>();
            mOrdnanceBtn = transform.Find("TabBtnS/OrdnanceBtn").GetComponent<AorButton>();
            mFormationBtn = transform.Find("TabBtnS/FormationBtn").GetComponent<AorButton>();

            mPanelHideBtn.onClick.AddListener(OnPanelHide);
            mBuildingBtn.onClick.AddListener(OnBuildingBtn);
            mOrdnanceBtn.onClick.AddListener(OnOrdnanceBtn);
            mFormationBtn.onClick.AddListener(OnFormationBtn);
        }


        void OnBuildingBtn()
        {
            ChangeBtnState(mBuildingBtn);
        }

        void OnOrdnanceBtn()
        {
            ChangeBtnState(mOrdnanceBtn);
        }

        void OnFormationBtn()
        {
            ChangeBtnState(mFormationBtn);
        }

        void ChangeBtnState(AorButton _Btn)
        {
            OnPanelShow();
            // The hide button is moved onto the pressed tab's world position, so it appears where
            // the user clicked.
            mPanelHideBtn.GetComponent<RectTransform>().position = _Btn.GetComponent<RectTransform>().position;
        }

        void OnPanelShow()
        {
            if (!mIsShow)
            {
                // The hide button appears only when the slide-in finishes, so it cannot be pressed
                // mid-animation.
                mRectTransform.DOAnchorPosX(-411f, 0.6f).OnComplete(() =>
                {
                    mIsShow = true;
                    mPanelHideBtn.gameObject.SetActive(true);
                });

            }
        }

        void OnPanelHide()
        {
            if (mIsShow)
            {
                mRectTransform.DOAnchorPosX(-848f, 0.6f).OnComplete(() =>
                {
                    // Inverting here always yields false, because the hide tween starts only when
                    // mIsShow is true.
                    mIsShow = !mIsShow;
                    mPanelHideBtn.gameObject.SetActive(false);
                });
            }
        }
       
    }
}
