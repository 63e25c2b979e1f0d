/*
 * Drives one challenge-floor entry in a list. OnAwake caches the child nodes, OnStart wires three
 * buttons and subscribes to the global RefreshMagicDragonHoleAward event, and OnDestroy
 * unsubscribes. Init stores the floor's MagicDragonHoleData and calls Refresh, which sets the
 * reward hints, a looping effect, the lock overlay, the name, the unlock text and the background
 * from that data. Clicking the reward box either claims the reward or opens an award preview,
 * depending on the reward state. A successful claim marks the data as claimed and dispatches the
 * same global event, so every subscribed entry refreshes.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    class MagicDragonHoleChallengeItem : MonoSwitch
    {
        /// <summary>
        /// Reference to the caller's floor object: GetAwardOnClick writes its reward state
        /// directly, and Refresh and every handler read it, so Init must run before any of them.
        /// </summary>
        private MagicDragonHoleData mData;

        private Transform CanGetAwardTran;
        private Transform CanTGetAward;
        private Transform HasGetAward;
        private Transform mGetAwardEffect;
        private AorButton mCheckBtn;
        private AorButton mGetAwardBtn;
        private Transform mUnlockTran;
        private AorText mUnlockText;
        private AorButton mSelectBtn;
        private GameObject mSelectBg;
        private GameObject mNoSelectBg;

        private AorText mNameText;
        private AorRawImage mBgImage;
        private Transform mTran;
        /// <summary>
        /// Effect created while the reward is claimable; while it is non-null, Refresh starts no
        /// new effect request.
        /// </summary>
        private GameObject mEffectObj;
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mBgImage = UIUtils.GetChild<AorRawImage>(mTran, "bg");
            // Three sibling hint nodes under ItemPref; Refresh shows only the one matching
            // mRewardState.
            CanGetAwardTran = mTran.Find("ItemPref/CanGetAwardHint");
            CanTGetAward = mTran.Find("ItemPref/CanTGetAwardHint");
            HasGetAward = mTran.Find("ItemPref/HasGetAwardHint");
            mGetAwardEffect = mTran.Find("ItemPref/EffectLayer");
            // The ItemPref node itself is the claim button, so the whole reward box is clickable.
            mGetAwardBtn = UIUtils.GetChild<AorButton>(mTran, "ItemPref");
            mCheckBtn = UIUtils.GetChild<AorButton>(mTran, "CheckBtn");
            mNameText = UIUtils.GetChild<AorText>(mTran, "nameBg/name");
            mUnlockTran = mTran.Find("Unlock");
            mUnlockText = UIUtils.GetChild<AorText>(mUnlockTran, "Text");
            mSelectBtn = UIUtils.GetChild<AorButton>(mTran, "SelectBtn");
            mSelectBg = mTran.Find("SelectBg").gameObject;
            mNoSelectBg = mTran.Find("noSelectBg").gameObject;
        }

        protected override void OnStart()
        {
            base.OnStart();
            InitBtnEvent();
            InitEvent();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing stops the global event from calling Refresh on a destroyed item.
            RemoveEvent();
        }

        private void InitEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMagicDragonHoleAward, OnRefreshView);
        }
        private void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMagicDragonHoleAward, OnRefreshView);
        }
        private void OnRefreshView(params object[] args)
        {
            Refresh();
        }

        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mCheckBtn, CheckBtnOnClick);
            UIUtils.JustAddOneButtonEvent(mGetAwardBtn, GetAwardOnClick);
            UIUtils.JustAddOneButtonEvent(mSelectBtn, SelectBtnOnClick);
        }

        private void SelectBtnOnClick()
        {
            // Broadcasts only this floor's id; the highlight changes only when SetSelcetState is
            // called.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ChallengeMagicDragonHoleSelectBtnOnClick, mData.id);
        }
        //选择层
        public void SetSelcetState(int _id)
        {
            // With _id equal to this floor's id, SelectBg shows and noSelectBg hides; any other id
            // does the reverse, so passing one id to every item highlights only the items with
            // that id.
            mSelectBg.SetActive(mData.id == _id);
            mNoSelectBg.SetActive(mData.id != _id);
        }
        private void CheckBtnOnClick()
        {
            // The data object becomes the start argument, which MagicDragonTierInfoView reads back
            // as _Args[0].
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonTierInfoView, ELoadType.Sync,mData);
        }

        private void GetAwardOnClick()
        {
            // Reward items from the config's CarnetAward, used by the preview window in the two
            // non-claimable states.
            List<ItemData> _itemList = BagManager.Inst.GetItemListForConfig(mData.mConfig.CarnetAward);
            switch (mData.mRewardState)
            {
                case TaskAwardBoxState.CanGetAward:
                    // Captured in a local so the callback updates the object this item held at
                    // click time, even if Init assigns other data before the server answers.
                    MagicDragonHoleData mHoleData = mData;
                    //刷新界面
                    MagicDragonHoleModel.Inst.GetPassAward((int)mData.id, () =>
                    {
                        // The state is written before the dispatch, so every listener's Refresh,
                        // this one included, sees HasGetAward.
                        mHoleData.mRewardState = TaskAwardBoxState.HasGetAward;
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMagicDragonHoleAward);
                    });
                    break;
                case TaskAwardBoxState.CanTGetAward:
                    // The last argument is false here, for a reward not yet claimable, and true in
                    // the claimed case below.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Sync, _itemList,CommonAwardCheckWindow.CheckType.MagicDragonHoleChallenge, "", false);
                    break;
                case TaskAwardBoxState.HasGetAward:
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Sync, _itemList, CommonAwardCheckWindow.CheckType.MagicDragonHoleChallenge, "",true);
                    break;
            }
        }
        public void Init(MagicDragonHoleData _data)
        {
            mData = _data;
            Refresh();
        }
        private void Refresh()
        {
            CanGetAwardTran.gameObject.SetActive(mData.mRewardState == TaskAwardBoxState.CanGetAward);
            CanTGetAward.gameObject.SetActive(mData.mRewardState == TaskAwardBoxState.CanTGetAward);
            HasGetAward.gameObject.SetActive(mData.mRewardState == TaskAwardBoxState.HasGetAward);
            //领取奖励特效
            if (mData.mRewardState == TaskAwardBoxState.CanGetAward)
            {
                if (mEffectObj ==null)
                {
                    // The callback handles the item being destroyed before the effect arrives by
                    // destroying the new object instead of keeping it.
                    GameUtils.CreateContinueEffect("Effect/uiEffect/UI_fuben_effect/UI_fuben_baoxiang_effect", mGetAwardEffect, (obj) =>
                    {
                        if (this == null ||gameObject == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        // An effect already stored is destroyed, so only the newest one stays.
                        if (mEffectObj!=null)
                        {
                            GameObject.Destroy(mEffectObj);
                        }
                        mEffectObj = obj;
                    });
                }

            } else
            {
                // Removes the effect layer's children, and separately destroys the stored effect
                // object.
                UIUtils.ClearChildren(mGetAwardEffect);
                if (mEffectObj != null)
                {
                    GameObject.Destroy(mEffectObj);
                }
            }
            //解锁状态
            mUnlockTran.gameObject.SetActive(!mData.isUnlock);
            //图片信息
            mNameText.text = Lang.get(string.Format("Num_{0}", mData.id))+Lang.get("MagicDragonHole_Item_Desc2");
            // Unlock hint is formatted with the config's UnlockLevel.
            mUnlockText.text = Lang.get("MagicDragonHole_Item_Desc4", mData.mConfig.UnlockLevel);
            mBgImage.LoadImage(mData.mConfig.magicDragonHoleBgPath);
        }
    }
}
