/*
 * Drives one row of the crest change display. The row pairs an old crest and a new crest, each
 * shown by a WenzhangItem loaded from the same prefab, with a lock button. RefreshData must run
 * before the lock is clicked, because it stores this row's index and the dragon whose lockIndex
 * list every row shares. A click toggles this row's index in that list, updates the lock icon and
 * then calls back into the owning crest widgets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using System.Linq;
using HonorFore.App;
namespace GameLib
{
    class ChangeCrestItem
    {
        #region Data
        public const string CONST_WENZHANG_ITEM_PATH = "TSUprefabs/MagicDragonInfoShowWindow/wenzhangItem";
        Transform oldItem;
        Transform newItem;
        WenzhangItem mItem1;
        WenzhangItem mItem2;
        AorButton mLock;
        GameObject mOjb;
        public MagicDragonCrestData mData1;
        MagicDragonCrestData mData2;
        MagicDragonConfig mDragonConfig;
        MagicDragonCrestWidgets mWidgets;
        int index;
        MagicDragonData mMagicDragon;
        AorImage mLockSprite;
        #endregion
        #region OverFlow
        /// <summary>
        /// Only looks up children and subscribes the lock click; the two crest views are created on
        /// the first RefreshData call.
        /// </summary>
        public ChangeCrestItem(GameObject go, MagicDragonCrestWidgets magic)
        {
            mWidgets = magic;
            mOjb = go;
            oldItem = go.transform.Find("Item");
            newItem = go.transform.Find("NewItem");
            mLock = go.transform.Find("Lock/btn").GetComponent<AorButton>();
            mLockSprite = go.transform.Find("Lock/btn").GetComponent<AorImage>();
            mLock.onClick.AddListener(LockClick);
        }
        public void RefreshData(MagicDragonCrestData data1, MagicDragonCrestData data2, MagicDragonData magicDragon, int mIndex, bool isPlayEffect)
        {
            index = mIndex;
            mData1 = data1;
            mData2 = data2;
            mMagicDragon = magicDragon;
            mDragonConfig = magicDragon.mBaseConfig;
            // Each view is loaded once and reused on later refreshes, which only assign new data;
            // a null load result leaves the field null.
            if (mItem1 == null)
            {
                ResourceTool.CreatObj(CONST_WENZHANG_ITEM_PATH, (GameObject obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    obj.transform.SetParent(oldItem, false);
                    mItem1 = obj.GetComponent<WenzhangItem>();
                });
            }
            if (mItem2 == null)
            {
                ResourceTool.CreatObj(CONST_WENZHANG_ITEM_PATH, (GameObject obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    obj.transform.SetParent(newItem, false);
                    mItem2 = obj.GetComponent<WenzhangItem>();
                });
            }
            mItem1.Data = data1;
            mItem2.Data = data2;
            if (isPlayEffect)
            {
                // Only the new crest view plays its effect, and only when the caller passes true.
                mItem2.PalyEffect();
            }
            // The icon reflects whether this row's index is currently in the dragon's shared
            // lockIndex list.
            mLockSprite.LoadImage("Atlas/MagicDragonAtlas/RGB/MagicDragonAtlas_RGB", magicDragon.lockIndex.Contains(mIndex) ? "icon_lock_01" : "icon_unlock_01");
        }

        /// <summary>
        /// 锁按钮点击
        /// </summary>
        void LockClick()
        {
            //获取当前最大可锁定数量
            int number = MagicDragonModel.Instance.GetCurVIPCrestLockNumber();
            if (mMagicDragon.lockIndex.Contains(index))
            {
                // Unlocking is never limited; only adding a lock is checked.
                mMagicDragon.lockIndex.Remove(index);
            }
            else
            {
                // A fixed cap of four locks returns silently. Below that cap the VIP limit applies
                // with a tip: for example, with a limit of 2 and indices {0,3} already locked, a
                // third row cannot be locked.
                if (mMagicDragon.lockIndex.Count >= 4)
                {
                    return;
                }
                if (mMagicDragon.lockIndex.Count >= number)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_tips20"), 0.5f);
                    return;
                }
                mMagicDragon.lockIndex.Add(index);
            }
            mLockSprite.LoadImage("Atlas/MagicDragonAtlas/RGB/MagicDragonAtlas_RGB", mMagicDragon.lockIndex.Contains(index) ? "icon_lock_01" : "icon_unlock_01");
            // Reached only after an accepted toggle; rejected clicks return earlier and skip both
            // the icon update and this call.
            mWidgets.InitDiamondCost();
        }

        /// <summary>
        /// 设置锁状态至灰色或者正常
        /// </summary>
        /// <param name="isGray"></param>
        public void SetLockState(bool isGray)
        {
            mLock.SetGray(isGray);
        }

        #endregion
    }

}
