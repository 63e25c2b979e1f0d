/*
 * Popup that plays through a queue of player level-ups one at a time. OnStart finds its child
 * controls, reads the queue and a close callback from StartArgs, and shows the first entry. Each
 * RefreshView takes one entry off the queue, fills the level labels, awards and newly opened
 * features, and starts a timer with DelayCloseWindowOrShowNext. That timer either shows the next
 * entry or closes the window with the callback. A separate timer set to 2 later shows the tip text
 * and lets a click close the window at once.
 */
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.events;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class UserLvUpWindow : AorWindowBase
    {
        private Text mOldLV;

        private Text mNewLV;
        private Transform mAwardContent;
        private Transform mUnlockContent;
        private GameObject mUISupplement;
        private GameObject mUnlockPanel;
        private GameObject mUnlockItemPref;

        private int oldLv;
        private int nowLv;
        private List<AwardData> mAwardlist;
        /// <summary>
        /// The level-ups still to be shown; each RefreshView removes one.
        /// </summary>
        private Queue<UserlVUpItemData> mAllDataQueue;
        /// <summary>
        /// Passed to CloseUI on both the timed close and the click close.
        /// </summary>
        private CallBack mCloseCallBack;
        private GameObject tips;

        protected override void OnStart()
        {
            base.OnStart();
            mOldLV = transform.Find("Bg/LvShowNode/oldLv").GetComponent<Text>();
            mNewLV = transform.Find("Bg/LvShowNode/nowLv").GetComponent<Text>();
            mAwardContent = transform.Find("Bg/AwardPanel/Content");
            mUnlockPanel = transform.Find("Bg/UnlockPanel").gameObject;
            mUISupplement = transform.Find("Bg/UISupplement").gameObject;
            tips = transform.Find("Bg/text").gameObject;
            tips.SetActive(false);
            mUnlockContent = mUnlockPanel.transform.Find("Content");
            mUnlockItemPref = mUnlockPanel.transform.Find("ItemPref").gameObject;
            // Click-to-close is only enabled after this delay. The Unity null check skips the
            // setup if the window was destroyed in the meantime.
            TimerManager.AddTimer(2, () =>
            {
                if (this == null) return;

                tips.SetActive(true);
                AorUIEventListener eventListener = this.GetComponent<AorUIEventListener>();
                // Putting in a new event object drops any click listeners that were on the
                // component before.
                eventListener.onEventClick = new AorUIEventListener.AorUIEventListenerEvent();
                eventListener.onEventClick.AddListener((obj, eventData) =>
                {
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.UserLvUpWindow, mCloseCallBack);
                });
            });
            // StartArgs[0] must be the queue and StartArgs[1] the close callback. With a wrong
            // type the as cast gives null, and RefreshView then throws on the queue.
            object[] args = gameObject.GetComponent<AorWindowBase>().StartArgs;
            mAllDataQueue = args[0] as Queue<UserlVUpItemData>;
            mCloseCallBack = args[1] as CallBack;
            RefreshView();
        }

        private void DelayCloseWindowOrShowNext()
        {
            if (mAllDataQueue.Count > 0)
            {
                //如果还有数据，继续展示下一级的等级提升展示
                RefreshView();
            }
            else
            {
                //如果没有数据了，关闭界面，执行回调
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.UserLvUpWindow, mCloseCallBack);
            }
        }

        public void RefreshView()
        {
            // Dequeue throws on an empty queue; DelayCloseWindowOrShowNext checks Count before
            // calling this again.
            UserlVUpItemData mCurData = mAllDataQueue.Dequeue();
            oldLv = mCurData.OldLV;
            nowLv = mCurData.NowLV;
            mAwardlist = mCurData.GetAward;
            mNewLV.text = nowLv.ToString();
            mOldLV.text = oldLv.ToString();
            RefreshAward();
            RefreshUnlock();
            ///加载特效
            ResourceTool.CreatObj("Effect/Ui_effect/zhugongshengji_effect/zhugongshengji_effect", (_LoadObject) =>
            {
                // If the window was destroyed before loading finished, the loaded effect is
                // destroyed so it is not left behind on its own.
                if (this == null)
                {
                    UnityEngine.Object.Destroy(_LoadObject);
                    return;
                }
                if (_LoadObject != null)
                {
                    _LoadObject.transform.SetParent(transform, false);
                }
            }, ELoadType.Default, true);
            GameAudioManager.Inst.PlayAudioByID(6);

            // Each shown entry schedules its own timer, and OnDestroy removes it so it cannot fire
            // on a destroyed window.
            TimerManager.AddTimer(10, DelayCloseWindowOrShowNext);
        }

        private void RefreshAward()
        {
            // Removes the previous entry's award items before adding the current ones.
            UIUtils.ClearChildren(mAwardContent);
            Transform itemPrefab = transform.Find("Bg/AwardPanel/AwardItemPref");
            
            for (int i = 0; i < mAwardlist.Count; i++)
            {
                var index = i;
                var item = UIUtils.AddChild(itemPrefab.gameObject, mAwardContent);
                item.name = index.ToString();
                ItemPref itemPref = item.GetComponent<ItemPref>();
                itemPref.SetData(mAwardlist[index]);
                itemPref.ShowName(true);
            }
        }

        public void RefreshUnlock()
        {
            UIUtils.ClearChildren(mUnlockContent);
            List<FuncOpenConfig> ocList = FunctionModel.Instance.GetOpenFuncsByUserLv(nowLv);
            // The unlock panel shows only when this level opens features; otherwise the supplement
            // object shows instead.
            mUnlockPanel.SetActive(ocList.Count != 0);
            mUISupplement.SetActive(ocList.Count == 0);
            for (int i = 0; i < ocList.Count; i++)
            {
                GameObject item = UIUtils.AddChild(mUnlockItemPref, mUnlockContent);
                UserLvUpUnlockItem unlockItem = item.GetComponent<UserLvUpUnlockItem>();
                unlockItem.Init(ocList[i]);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(DelayCloseWindowOrShowNext);
        }
    }
}
