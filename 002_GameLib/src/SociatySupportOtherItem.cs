/*
 * Drives one row of the list of other players' help requests. OnAwake looks up the row's text,
 * slider, button and icon children by fixed paths, so it has to run before Init, which fills them
 * from a SociatySupportOtherItemData. Clicking the button marks the request as clicked, drops it
 * from SociatySupportModel, raises SociatySupportDataChanged, shows a short tip and then sends the
 * help request to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using UnityEngine.EventSystems; 
using DG.Tweening;
using HonorCore.Net;

namespace GameLib
{
    public  class SociatySupportOtherItem : MonoSwitch
    {
        AorText mDes;
        AorText mSpeedProgress;
        AorButton mSpeedBtn;
        Slider mSlider;
        AorRawImage m_Role; // 头像.   
        
        AorImage mSliImage;

        SociatySupportOtherItemData mCurData;


        public override void OnAwake()
        {
            base.OnAwake();
            mDes = transform.Find("Text").GetComponent<AorText>();
            mSpeedProgress = transform.Find("Sld_Progress/SpeedProgress").GetComponent<AorText>();
            mSpeedBtn = transform.Find("SpeedBtn").GetComponent<AorButton>();
            mSlider = transform.Find("Sld_Progress").GetComponent<Slider>();
            m_Role = transform.Find("Icon").GetComponent<AorRawImage>();
            mSliImage = mSlider.transform.Find("FillArea/Fill").GetComponent<AorImage>();
        }

        /// <summary>
        /// 初始化.
        /// </summary>
        /// <param name="_Data"></param>
        public void Init(SociatySupportOtherItemData _Data)
        {
            mCurData = _Data;
            //icon.  
            string _style = UserIconModel.Inst.GetIcon(mCurData.IconStyle);         
            m_Role.LoadImage(_style);

            mCurData = _Data;
            // Technology requests get a yellow bar and all others a blue one.
            if (mCurData.IsTec)
            {
                mSliImage.LoadImage("Atlas/Common/RGB/Common_RGB", "bar_yellow_01");
            }
            else
            {
                mSliImage.LoadImage("Atlas/Common/RGB/Common_RGB", "bar_blue_01"); ;
            }

            //促进描述
            string _data;
            // The bool result is ignored, so an unknown queue type shows the asker name followed
            // by "Data Error".
            mCurData.IsLVupDesc(out _data);

            mDes.text = mCurData.AskerName + _data;
            mSpeedProgress.text = mCurData.Progress;
            // The slider range matches the Progress text: maxValue is the shared limit and value
            // is the count already given.
            mSlider.maxValue = SociatySupportModel.Inst.TotalCanSupportCount;
            mSlider.value = mCurData.HasHelpCount;
            mSpeedBtn.SetGrayWithInteractable(mCurData.HasClicked);
            // Clearing listeners first keeps one handler on the button when the row is reused for
            // new data.
            mSpeedBtn.onClick.RemoveAllListeners();
            mSpeedBtn.onClick.AddListener(
                () =>
                {
                    if (mCurData!=null)
                    {
                        mCurData.HasClicked = true;
                    }
                    // Local state and the event change before the network call and do not wait for
                    // its reply; the reply callback does nothing.
                    SociatySupportModel.Inst.RemoveOtherSupportData(new List<int>() {mCurData.SID});
                    Main.Inst.GlobalEvent.DispatchEvent((System.Enum)eNameUI.SociatySupportDataChanged);
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip3"), 0.5f, 0, false);
                    //发送网络协议.  
                    GameNetBase.getNet<SociatySystemNet>().SetOherSociatyHelp(_Data.SID.ToString(), ()=> { });
                });

        }
    }
}
