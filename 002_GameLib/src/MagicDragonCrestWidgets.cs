/*
 * Drives the panel that rerolls ("crests") the five attribute slots of the currently selected
 * magic dragon, then lets the player keep or discard the rolled result. OnAwake resolves child
 * widgets and OnStart wires the buttons before the first UpdateWidgets. UpdateWidgets runs
 * InitChangeCrest, InitBtnsShowState and InitCostInfo in that order, and InitCostInfo ends in
 * InitDiamondCost. The order matters because later steps read `data`, `mCrestEnum` and
 * `isUseItem`, which earlier steps set. Button handlers send MagicDragonNet requests, and their
 * success callbacks call UpdateWidgets again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorFore.App;
using HonorCore.Misc;
using HonorCore.Config;
using HonorCore.Net;
using System;
using HonorFore.Asset;
namespace GameLib
{
    public class MagicDragonCrestWidgets : MonoSwitch
    {
        private Transform mCrestItem;
        private Transform mGrid;
        private AorButton mRecommendBtn;
        private AorButton mCrestBtn;
        private AorButton mFreeBtn;

        private Transform mCostItem;
        private AorText mDiamondCount;
        private AorButton mUseItem;

        private AorButton mSure;
        private AorButton mCancel;

        private Transform mContent;

        private ItemPref mItemPref;
        private AorText mItemCount;
        private Transform mSelectUseDiamond;
        private Transform mCostRoot;
        private Transform mCostItemRoot;
        private Transform mBtns;

        /// <summary>
        /// MagicDragonModel singleton, taken in OnAwake; it supplies the selected id, cost strings
        /// and free-roll count.
        /// </summary>
        private MagicDragonModel model;

        /// <summary>
        /// Chosen by InitBtnsShowState on every refresh; InitDiamondCost reads it to waive the base
        /// price in the Free state.
        /// </summary>
        private CrestEnum mCrestEnum;
        /// <summary>
        /// True only when the stored preference asks for the cost item and enough items are held;
        /// it decides the price and the cost flag SendCrest sends.
        /// </summary>
        private bool isUseItem;

        /// <summary>
        /// Diamond total from InitDiamondCost (base price plus lock surcharge); CrestBtnClick
        /// checks the player's Res_Rmb balance against it.
        /// </summary>
        private int result;

        /// <summary>
        /// The selected dragon's data, reloaded by InitChangeCrest; every later step and handler
        /// reads it, so InitChangeCrest must run first.
        /// </summary>
        private MagicDragonData data;

        private List<MagicDragonCrestConfig> magicDragonCrestConfigs = new List<MagicDragonCrestConfig>();
        private List<ChangeCrestItem> mChangeCrestItemList = new List<ChangeCrestItem>();
        /// <summary>
        /// Resolves widgets by hierarchy path under "Content", then raises the guide-check event
        /// with the id 5500L.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mCrestItem = mContent.GetChild("Prefab/CrestItem", true);
            mGrid = mContent.GetChild("CrestChange", true);

            mRecommendBtn = mContent.GetChild<AorButton>("recommendBtn", true);
            mCrestBtn = mContent.GetChild<AorButton>("CrestBtn", true);
            mFreeBtn = mContent.GetChild<AorButton>("freeBtn", true);

            mCostRoot = mContent.GetChild("cost", true);

            mCostItemRoot = mContent.GetChild("cost/CostItem", true);
            mItemPref = mContent.GetChild<ItemPref>("cost/CostItem/ItemPref", true);
            mItemCount = mContent.GetChild<AorText>("cost/CostItem/ItemPref/count", true);
            mUseItem = mContent.GetChild<AorButton>("cost/CostItem/use/btn", true);

            mDiamondCount = mContent.GetChild<AorText>("cost/diamond/Cost", true);
            mSelectUseDiamond = mContent.GetChild("cost/CostItem/use/select", true);

            mBtns = mContent.GetChild("Btns", true);
            mSure = mContent.GetChild<AorButton>("Btns/sureBtn", true);
            mCancel = mContent.GetChild<AorButton>("Btns/CancleBtn", true);

            model = MagicDragonModel.Instance;

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5500L);
        }

        /// <summary>
        /// Adds listeners once, loads the crest config list, then draws the panel for the first
        /// time; the fields set in OnAwake must already be assigned.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            mRecommendBtn.onClick.AddListener(RecommendBtnClick);
            mCrestBtn.onClick.AddListener(CrestBtnClick);
            mFreeBtn.onClick.AddListener(FreeBtnClick);
            mUseItem.onClick.AddListener(UseItemBtnClick);

            mSure.onClick.AddListener(SureBtnClick);
            mCancel.onClick.AddListener(CancelBtnClick);

            ConfigManager.Instance.GetConfigDic(magicDragonCrestConfigs);
            UpdateWidgets();
        }

        /// <summary>
        /// Fills the five slots, which are children named "0" to "4" under the grid. Each slot gets
        /// its current crest, its pending rolled crest and a 1-based slot number.
        /// </summary>
        public void InitChangeCrest(bool isPlayEffect)
        {
            data = model.GetMagicDragonData(model.mCurSelectID);

            for (int i = 0; i < 5; i++)
            {
                GameObject child = mGrid.Find(i.ToString()).gameObject;
                // A slot's item (and its lock listener) is made once; later refreshes reuse it.
                if (mChangeCrestItemList.Count <= i)
                {
                    mChangeCrestItemList.Add(new ChangeCrestItem(child, this));
                }

                MagicDragonCrestData newCrest = null;
                // When any rolled attributes are pending, the list must hold at least five
                // entries, because it is indexed by slot without a bound check.
                if (data.newAttributeList.Count > 0)
                {
                    newCrest = data.newAttributeList[i];
                }

                MagicDragonCrestData curCrest = null;
                // A dragon with fewer current crests leaves the rest empty: with three crests,
                // slots 3 and 4 get null.
                if (data.mCrestDatas.Count > i)
                {
                    curCrest = data.mCrestDatas[i];
                }

                mChangeCrestItemList[i].RefreshData(curCrest, newCrest, data, i + 1, isPlayEffect);
            }
        }

        /// <summary>
        /// mCostItem holds the item sid at [0] and the required count at [1]. The item row shows
        /// only when the bag holds at least that many. isUseItem turns on only when the stored
        /// preference is 1 and enough items are held. Example: required 2, held 1 gives a hidden
        /// row and diamond pricing, even if the preference is set.
        /// </summary>
        public void InitCostInfo()
        {
            string[] array = model.mCostItem;
            long sid = StringUtils.Str2Long(array[0]);
            int maxItemCount = StringUtils.Str2Int(array[1]);
            ItemData itemData = ItemData.GetNewItemData(sid, null, maxItemCount);
            mItemPref.SetData(itemData);
            mItemPref.SetClick((go) =>
            {
                DropSourceModel.Instance.ShowDropSourceInfo(itemData.baseData);
            });
            int count = BagManager.Inst.GetItemDataCountBySid(sid);
            string countStr = Lang.get("SociatyColor_Green", count);
            mItemCount.text = Lang.get("MagicDragon_Tab_54", countStr);

            bool enough = count >= maxItemCount;
            mCostItemRoot.gameObject.SetActive(enough);

            InitOtherInfo();

            int usePlayerPrefs = PlayerPrefsManager.Instance.GetMagicDragonUseDiamond();

            if (usePlayerPrefs == 1 && enough)
            {
                isUseItem = true;
                mDiamondCount.text = "0";
            }
            else
            {
                isUseItem = false;
            }
            InitDiamondCost();
        }

        public void InitDiamondCost()
        {
            // This is a count of locked slots, not an index.
            int lockIndex = data.lockIndex.Count;

            for (int i = 0; i < mChangeCrestItemList.Count; i++)
            {
                // Passes true to every slot once four or more slots are locked.
                mChangeCrestItemList[i].SetLockState(lockIndex >= 4);
            }

            int lockDiamond = 0;

            if (lockIndex > 0)
            {
                // The lock price table is indexed by lock count minus one. Example: base "50" and
                // entry [1] = "20" with two locks gives 70, or 20 when the roll is free or paid by
                // item.
                lockDiamond = StringUtils.Str2Int(model.mLockCostDiamond[lockIndex - 1]);
            }

            int crestDiamond = StringUtils.Str2Int(model.mCostDiamond);

            // A free or item-paid roll waives only the base price; the lock surcharge is still
            // charged.
            if (mCrestEnum == CrestEnum.Free || isUseItem)
            {
                crestDiamond = 0;
            }

            result = crestDiamond + lockDiamond;

            mDiamondCount.text = result.ToString();
        }

        /// <summary>
        /// Applies the same lock state to every slot built so far.
        /// </summary>
        public void SetChangeCrestItemLockState(bool isCanClick)
        {
            for (int i = 0; i < mChangeCrestItemList.Count; i++)
            {
                mChangeCrestItemList[i].SetLockState(isCanClick);
            }
        }

        /// <summary>
        /// The select marker mirrors the stored preference alone, whether or not enough items are
        /// held.
        /// </summary>
        private void InitOtherInfo()
        {
            int value = PlayerPrefsManager.Instance.GetMagicDragonUseDiamond();
            mSelectUseDiamond.gameObject.SetActive(value == 1);
        }

        /// <summary>
        /// Chooses one of three states. Pending rolled attributes show only the keep and discard
        /// buttons. A free-roll count of zero shows only the free button. Otherwise the paid button
        /// and the cost area are shown.
        /// </summary>
        public void InitBtnsShowState()
        {
            // Pending results are read from GetCurDragonData here, not from the `data` field.
            if (model.GetCurDragonData().newAttributeList.Count > 0)
            {
                mCrestEnum = CrestEnum.Crest;
                mFreeBtn.gameObject.SetActive(false);
                mCostRoot.gameObject.SetActive(false);
                mCrestBtn.gameObject.SetActive(false);
                mBtns.gameObject.SetActive(true);
            }
            else if (model.mFreeCrestCount == 0)
            {
                mCrestEnum = CrestEnum.Free;
                mCostRoot.gameObject.SetActive(false);
                mCrestBtn.gameObject.SetActive(false);
                mFreeBtn.gameObject.SetActive(true);
                mBtns.gameObject.SetActive(false);
            }
            else
            {
                mCrestEnum = CrestEnum.Normal;
                mFreeBtn.gameObject.SetActive(false);
                mCostRoot.gameObject.SetActive(true);
                mCrestBtn.gameObject.SetActive(true);
                mBtns.gameObject.SetActive(false);
            }
        }

        public void UpdateWidgets(bool isPlayEffect = false)
        {
            InitChangeCrest(isPlayEffect);
            InitBtnsShowState();
            InitCostInfo();
        }

        private void RecommendBtnClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonCrestPreview, ELoadType.Default, new object[] { });
        }

        /// <summary>
        /// Checks the chosen payment before sending. Item mode needs the required item count;
        /// diamond mode needs a balance of at least `result`. Any locked slots add a confirmation
        /// prompt first.
        /// </summary>
        private void CrestBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(10014);

            if (isUseItem)
            {
                string[] array = model.mCostItem;
                long sid = StringUtils.Str2Long(array[0]);
                int maxItemCount = StringUtils.Str2Int(array[1]);
                int count = BagManager.Inst.GetItemDataCountBySid(sid);

                if (count < maxItemCount)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_tips17"), .5f);
                    return;
                }
            }
            else
            {
                if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) < result)
                {
                    GameUtils.ShowNoEnoughRmb();
                    return;
                }
            }

            if (data.lockIndex.Count > 0)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("MagicDragon_tips18", data.lockIndex.Count)
                            , Lang.get("Common_Title"), ""
                            , (args) =>
                            {
                                SendCrest();
                            });
            }
            else
            {
                SendCrest();
            }
        }

        /// <summary>
        /// Joins the locked slot indexes with commas, so [1, 3] becomes "1,3". It sends "0" as the
        /// cost flag when paying by item and "1" otherwise. On success it redraws with effects,
        /// passes true to the slot lock state and asks for a red-point refresh.
        /// </summary>
        private void SendCrest()
        {
            string lockStr = "";

            for (int i = 0; i < data.lockIndex.Count; i++)
            {
                lockStr += data.lockIndex[i] + ",";
            }

            if (data.lockIndex.Count > 0)
            {
                // Trims the trailing comma. It is skipped when nothing is locked, so Substring
                // never gets a length of -1.
                lockStr = lockStr.Substring(0, lockStr.Length - 1);
            }

            GameNetBase.getNet<MagicDragonNet>().SendCrest(data.mSid.ToString(), isUseItem ? "0" : "1", lockStr, () =>
            {
                UpdateWidgets(true);
                SetChangeCrestItemLockState(true);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MagicDragonCrest);
            });
        }

        /// <summary>
        /// Skips the cost checks and the lock confirmation; isUseItem still decides the cost flag
        /// sent.
        /// </summary>
        private void FreeBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(10014);
            SendCrest();
        }

        /// <summary>
        /// Flips the stored preference: 0 becomes 1, and any other value becomes 0.
        /// </summary>
        private void UseItemBtnClick()
        {
            int value = PlayerPrefsManager.Instance.GetMagicDragonUseDiamond();
            // This local shadows the `result` field, which changes only when InitCostInfo reaches
            // InitDiamondCost.
            int result;
            if (value == 0)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }

            PlayerPrefsManager.Instance.SetMagicDragonUseDiamond(result);
            // InitCostInfo below sets it again from the preference and the items held (clearing
            // it when items run short) before it prices the roll.
            isUseItem = result == 1;
            mSelectUseDiamond.gameObject.SetActive(result == 1);

            InitCostInfo();
        }

        /// <summary>
        /// Sends "1" to keep the rolled attributes, then lets the dragon data swap them in and
        /// redraws. With fewer than four locks, it passes false to the slot lock state.
        /// </summary>
        private void SureBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(10015);
            GameNetBase.getNet<MagicDragonNet>().SendSureCrest(data.mSid.ToString(), "1", () =>
            {
                data.ReplaceCrest();
                UpdateWidgets();

                if (data.lockIndex.Count < 4)
                {
                    SetChangeCrestItemLockState(false);
                }
            });
        }

        /// <summary>
        /// Sends "0" to discard the rolled attributes, then clears them and redraws. It asks for
        /// confirmation first only when a rolled attribute has quality 4 or higher.
        /// </summary>
        private void CancelBtnClick()
        {
            CallBack call = new CallBack(() =>
            {
                GameNetBase.getNet<MagicDragonNet>().SendSureCrest(data.mSid.ToString(), "0", () =>
                {
                    data.ClearNewCrest();
                    UpdateWidgets();

                    if (data.lockIndex.Count < 4)
                    {
                        SetChangeCrestItemLockState(false);
                    }
                });
            });

            bool canShow = false;

            for (int i = 0; i < data.newAttributeList.Count; i++)
            {
                if (data.newAttributeList[i].quality >= 4)
                {
                    canShow = true;
                    break;
                }
            }

            if (canShow)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("MagicDragon_tips21")
                        , Lang.get("Common_Title"), ""
                        , (args) =>
                        {
                            call();
                        });
            }
            else
            {
                call();
            }
        }

        /// <summary>
        /// Hide and Show only toggle this panel's GameObject; they do not refresh the panel's
        /// contents.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
