/*
 * Drives one reward box in the task-points reward row. InitData reads the box's threshold and
 * reward list from TaskSystemModel and shows the hint for the box's state. A click either claims
 * the reward over the network, when the box is claimable, or opens a preview window of its
 * rewards. OnAwake must run before InitData, because it binds the widgets and creates _dataList.
 */
using HonorFore.App;
using HonorFore.View;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    public class TaskAwardBoxItem : MonoSwitch
    {
        private AorButton mGetBtn;
        private Text mNeedIntegral;
        private int mIndex;//从1起头
        private TaskAwardBoxState mBoxState;
        private GameObject mCanGetAwardHint;
        private Transform mEffectLayer;
        private GameObject mCanTGetAwardHint;
        private GameObject mHasGetAwardHint;
        private Transform mParent;
        private string[] Award;
        private List<ItemData> _dataList;
        public override void OnAwake()
        {
            base.OnAwake();
            mGetBtn = transform.GetComponent<AorButton>();
            mNeedIntegral = transform.Find("Integral/Writing").GetComponent<Text>();
            mCanGetAwardHint = transform.Find("CanGetAwardHint").gameObject;
            mCanTGetAwardHint = transform.Find("CanTGetAwardHint").gameObject;
            mHasGetAwardHint = transform.Find("HasGetAwardHint").gameObject;
            mEffectLayer = transform.Find("EffectLayer").transform;
            mGetBtn.onClick.AddListener(OnGetBtnClick);
            _dataList = new List<ItemData>();

        }
        protected override void OnStart()
        {
            base.OnStart();
            mEffectLayer.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();
        }
        /// <summary>
        /// The threshold text is built before the switch so both preview branches can show it in
        /// green. mIndex - 1 converts the 1-based box index, so box 1 reads IntegralArr[0].
        /// </summary>
        private void OnGetBtnClick()
        {
            string _IntegralStr = ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Green2, TaskSystemModel.Inst.CurrentAwardBoxData.IntegralArr[mIndex - 1].ToString());
            switch (mBoxState)
            {
                case TaskAwardBoxState.CanGetAward:
                    // When the server replies, the award array is parsed and shown, the box is
                    // marked claimed locally, its index joins the model's claimed list, and a task
                    // model refresh is broadcast.
                    GameNetBase.getNet<TaskSystemNet>().OnGetBoxReward(mIndex, new HonorCore.Misc.CallBack<object>(_ReturnAward =>
                    {
                        HonorCore.Net.Erl.ErlArray err = _ReturnAward as HonorCore.Net.Erl.ErlArray;
                        var _AwardData = PlayerModel.Inst.ParseAward(err, 2);
                        GetAwardManager.Instance.ShowGetAwardWindow(_AwardData);
                        mBoxState = TaskAwardBoxState.HasGetAward;
                        TaskSystemModel.Inst.GetBoxRewardList.Add(mIndex);//添加到已领取列表
                        AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                    }));
                    break;
                // Both non-claimable states open the same preview; the last argument is true only
                // for a box that has already been claimed.
                case TaskAwardBoxState.CanTGetAward:
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Sync, _dataList, CommonAwardCheckWindow.CheckType.ActivityTask, _IntegralStr, false);
                    break;
                case TaskAwardBoxState.HasGetAward:
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Sync, _dataList, CommonAwardCheckWindow.CheckType.ActivityTask, _IntegralStr, true);
                    break;
            }
        }
        /// <summary>
        /// _BoxIndex is 1-based and must fall within both IntegralArr and AwardBoxArr, otherwise
        /// the index lookups throw.
        /// </summary>
        public void InitData(int _BoxIndex, Transform _Parent)
        {
            mIndex = _BoxIndex;
            mParent = _Parent;
            mBoxState = TaskSystemModel.Inst.GetAwardBoxState(mIndex);
            mNeedIntegral.text = TaskSystemModel.Inst.CurrentAwardBoxData.IntegralArr[mIndex - 1].ToString();
            Award = TaskSystemModel.Inst.CurrentAwardBoxData.AwardBoxArr[mIndex - 1];
            // Each entry is split at ':'. The first part is parsed as a long and the second as an
            // int, so "5:3" gives 5L and 3; a missing part or non-numeric text makes the parse
            // throw.
            for (int i = 0; i < Award.Length; i++)
            {
                var arr = Award[i].Split(':');
                ItemData _ItemData = ItemData.GetNewItemData(long.Parse(arr[0]), null, int.Parse(arr[1]));
                _dataList.Add(_ItemData);
            }
            RefreshBoxStateHint();
        }
        /// <summary>
        /// Exactly one of the three hint objects is active for a known state. Only the claimable
        /// state gets the box effect; every other state clears the effect layer.
        /// </summary>
        private void RefreshBoxStateHint()
        {
            mCanGetAwardHint.SetActive(mBoxState == TaskAwardBoxState.CanGetAward);
            mCanTGetAwardHint.SetActive(mBoxState == TaskAwardBoxState.CanTGetAward);
            mHasGetAwardHint.SetActive(mBoxState == TaskAwardBoxState.HasGetAward);
            if (mBoxState == TaskAwardBoxState.CanGetAward)
            {
                GameUtils.ShowEffectWithCaller("Effect/uiEffect/UI_fuben_effect/UI_fuben_baoxiang_effect", 0f, mEffectLayer, this,
              (obj) => { });
            }
            else
            {
                UIUtils.ClearChildren(mEffectLayer);
            }
        }
    }
}
