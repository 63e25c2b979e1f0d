using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// One honour task row: icon, progress, and a claim, view or done state.
    /// </summary>
    public class KnightGloryTaskItem : MonoSwitch
    {
        AorRawImage mIcon;
        AorText mDes;
        AorRawImage mLogo;
        Slider mSlider;
        AorText mProgress;
        AorButton mGetBtn;
        AorButton mLookBtn;
        Transform mComplete;

        AorText mText;
        TaskItemData mData;
        CallBack mCall;

        public override void OnAwake()
        {
            base.OnAwake();
            mIcon = UIUtils.GetChild<AorRawImage>(transform, "Icon");
            mDes = UIUtils.GetChild<AorText>(transform, "Des");
            mText = UIUtils.GetChild<AorText>(transform, "Feats/Text");
            mSlider = UIUtils.GetChild<Slider>(transform, "Sld_Exp");
            mProgress = UIUtils.GetChild<AorText>(transform, "Sld_Exp/Exp");
            mGetBtn = UIUtils.GetChild<AorButton>(transform, "Btns/GetBtn");
            mLookBtn = UIUtils.GetChild<AorButton>(transform, "Btns/LookBtn");
            mComplete = UIUtils.GetChild(transform, "Btns/Complete");
        }

        protected override void OnStart()
        {
            base.OnStart();
            mGetBtn.onClick.AddListener(GetAwardBtnClick);
            mLookBtn.onClick.AddListener(LookAwardBtnClick);
        }

        public void InitData(TaskItemData data,CallBack call)
        {
            mCall = call;
            mData = data;
            mIcon.LoadImage(data.BaseData.TaskIcon);
            mDes.text = data.BaseData.TaskDescription;
            // Divides as floats, so a MaxProgressValue of 0 gives NaN or infinity rather than an
            // exception.
            float per = (float)data.CurrentProgressValue / (float)data.MaxProgressValue;
            mSlider.value = per;
            mProgress.text = data.CurrentProgressValue + "/" + data.MaxProgressValue;
            // Exactly one of claim, done and view is shown, chosen by task state.
            mGetBtn.gameObject.SetActive(mData.State == TaskState.FinishButNotAward);
            mComplete.gameObject.SetActive(mData.State == TaskState.FinishAndGetAward);
            mLookBtn.gameObject.SetActive(mData.State == TaskState.UnFinish);
            List<ItemData> itemDatas = BagManager.Inst.GetItemListForConfig(mData.BaseData.rewardArr, 1);
            // The feats amount shown comes from the reward entry with id 90103; with no such entry
            // the text stays empty.
            ItemData featsInfo = itemDatas.Find((p) => p.baseData.id == 90103);
            if (featsInfo != null)
            {
                mText.text = featsInfo.count.ToString();
            }
            else
            {
                mText.text = "";
            }
        }

        void GetAwardBtnClick()
        {
            // The state change, reward popup and callback happen only once the server reply
            // arrives.
            GameNetBase.getNet<TaskSystemNet>().OnGetReward((int)mData.SID, 0, delegate (object _ReturnAward)
            {
                GameAudioManager.Inst.PlayAudioByID(31, false);
                mData.State = TaskState.FinishAndGetAward;
                ErlArray erlArray = _ReturnAward as ErlArray;
                List<AwardData> awardDataList = PlayerModel.Inst.ParseAward(erlArray, 2);
                GetAwardManager.Instance.ShowGetAwardWindow(awardDataList, AwardCloseType.AutoClose);
                if (mCall!=null)
                {
                    // The callback lets the window reload its list so the claimed task is shown
                    // with its new state and sort order.
                    mCall();
                }
            });
        }

        void LookAwardBtnClick()
        {
            List<ItemData> itemDatas = BagManager.Inst.GetItemListForConfig(mData.BaseData.rewardArr, 1);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Async, itemDatas, CommonAwardCheckWindow.CheckType.KnightGlory, "", false);
        }
    }
}
