/*
 * Runs a window that shows a group of hero palace entries as ten slots on a carousel. The window
 * lets the player switch the group, rename it and unlock a new one. OnStart picks the group saved
 * in player prefs, or the first group if none is saved, and loads one item prefab into each slot.
 * It also listens for HeroPalaceRefresh, which reloads the group's data and re-inits every loaded
 * item. LeftMove and RightMove step the carousel one slot at a time through ChangeBtnsPos, which
 * tweens the slots between the ten recorded anchor positions. Each tween's completion starts the
 * next step until the requested count is used up.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Enent;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class HeroPalaceWindow : AorWindowBase
    {
        private Transform mContent;
        private AorButton mClose;
        private AorButton mOpenGroup;
        private AorButton mChangeNameBtn;
        private AorButton mGroupNameBtn;
        private AorText mGroupNameText;
        private List<HeroPalaceGroupData> mGroupList = new List<HeroPalaceGroupData>();
        private List<HeroPalaceData> mHeroPalaceDatas = new List<HeroPalaceData>();
        private long mCurGroupID;
        private Transform mScrollRoot;
        private List<GameObject> mBtns = new List<GameObject>();
        private Transform mTestItem;
        private bool isCanDrag = true;
        private List<Vector3> mPosArr = new List<Vector3>();
        /// <summary>
        /// Scale for each of the ten anchor positions, with the largest at position 2 and smaller
        /// scales toward the edges.
        /// </summary>
        private float[] mScaleArr = new float[] { 0.8f, 0.9f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f };
        private AorButton mLeft;
        private AorButton mRight;
        /// <summary>
        /// Starts at 1, so the first ChangeBtnsPos index is (1 - 1) % Count = 0.
        /// </summary>
        private int mCurrentNum = 1;
        private List<Transform> mItemList = new List<Transform>();
        private bool isLeft;
        public int tempCount;
        float mTime;
        bool isMove = false;
        int maxCount;
        private int mIndex;
        /// <summary>
        /// Slots whose rotated index is strictly between mMin and mMax are hidden; with 6 and 10
        /// these are indices 7, 8 and 9.
        /// </summary>
        public int mMin = 6;
        public int mMax = 10;

        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mClose = mContent.GetChild<AorButton>("Btn_Close");
            mOpenGroup = mContent.GetChild<AorButton>("OpenGroup");
            mChangeNameBtn = mContent.GetChild<AorButton>("changeName");
            mGroupNameBtn = mContent.GetChild<AorButton>("GroupName/Image");
            mGroupNameText = mContent.GetChild<AorText>("GroupName/Text");
            mTestItem = mContent.GetChild("Item");
            mScrollRoot = mContent.GetChild("ScrollView/ScrollRoot");
            mLeft = mContent.GetChild<AorButton>("left");
            mRight = mContent.GetChild<AorButton>("right");
            // The ten slot children are named "0" to "9". Their starting positions become the
            // carousel anchors, and mBtns keeps the slot objects in the same order.
            for (int i = 0; i < 10; i++)
            {
                mPosArr.Add(mScrollRoot.Find(i + "").localPosition);
                mBtns.Add(mScrollRoot.Find(i + "").gameObject);
            }

            mClose.onClick.AddListener(CloseClick);
            mOpenGroup.onClick.AddListener(OpenGroupClick);
            mChangeNameBtn.onClick.AddListener(ChangeNameClick);
            mGroupNameBtn.onClick.AddListener(ChangeGroupClick);
        }

        public void LeftMove(int n, float time)
        {
            // A new move is ignored while a tween is still running; isMove is cleared before each
            // chained step so that the recursive call is let through.
            if (isMove == true)
            {
                return;
            }
            mTime = time;
            tempCount = n;
            isLeft = true;
            mCurrentNum--;
            // Each step lowers the count by one and repeats until it reaches 0; LeftMove(3, t)
            // moves three slots and leaves mCurrentNum 3 lower.
            tempCount--;
            isMove = true;
            ChangeBtnsPos(mCurrentNum, mTime, true, new CallBack(() =>
            {
                if (tempCount != 0)
                {
                    isMove = false;
                    LeftMove(tempCount, mTime);
                }
                else
                {
                    isMove = false;
                }
            }));
        }

        public void RightMove(int n, float time)
        {
            if (isMove == true)
            {
                return;
            }
            mTime = time;
            maxCount = n;
            isLeft = false;
            // tempCount is not reset here, so it carries over from earlier moves; every finished
            // move, left or right, leaves it at 0.
            mCurrentNum++;
            tempCount++;
            isMove = true;
            ChangeBtnsPos(mCurrentNum, mTime, true, new CallBack(() =>
            {
                // Counts up toward n. Starting from tempCount 0, RightMove(2, t) runs two steps
                // and then resets the counter to 0.
                if (tempCount < maxCount)
                {
                    isMove = false;
                    RightMove(n, mTime);
                }
                else
                {
                    tempCount = 0;
                    isMove = false;
                }
            }));
        }




        protected override void OnStart()
        {
            base.OnStart();
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceRefresh, RefreshView);
            mGroupList = HeroPalaceModel.Instance.mGroupDatas;
            if (mGroupList.Count > 0)
            {
                // A saved id of 0 means no group was saved, so the first group is used.
                int tempGroupID = PlayerPrefsManager.Instance.GetHeropalace();
                if (tempGroupID == 0)
                {
                    mCurGroupID = mGroupList[0].baseConfig.id;
                    mHeroPalaceDatas = mGroupList[0].mHeroPalaceDatas;
                }
                else
                {
                    mCurGroupID = tempGroupID;
                    mHeroPalaceDatas = mGroupList.Find((v) =>
                    {
                        return v.baseConfig.id.Equals(tempGroupID);
                    }).mHeroPalaceDatas;
                }

                // InitItem reads entry slot of mHeroPalaceDatas, so each of the ten loads expects
                // at least ten entries in the group.
                for (int i = 0; i < 10; i++)
                {
                    int slot = i;
                    ResourceTool.CreatObj("TSUprefabs/HeroPalaceWindow/Item/HeroPalaceItem", (go) =>
                    {
                        // The lambda captures a per-iteration copy of the loop variable, so the
                        // slot stays correct even if the load finishes after the loop has ended.
                        Transform root = mScrollRoot.Find(slot.ToString());
                        go.transform.SetParent(root, false);
                        HeroPalaceItem palaceItem = go.GetComponent<HeroPalaceItem>();
                        InitItem(go.transform, slot);
                        mItemList.Add(go.transform);
                    });
                }
            }

            InitInfo();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Closing the window asks for the role's HeroPalace properties to be recomputed, and
            // the refresh listener is removed.
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnUpdateProp, new object[] { RoleData.PropModelType.HeroPalace });
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceRefresh);
        }



        void RefreshView(params object[] args)
        {
            // The argument must be a boxed long, as OpenGroupClick passes; a boxed int would throw
            // when unboxed.
            mCurGroupID = (long)args[0];
            mHeroPalaceDatas = HeroPalaceModel.Instance.FindGroupDataByID(mCurGroupID).mHeroPalaceDatas;
            InitInfo();
            // Re-inits only items whose load has finished; mItemList is filled in load order,
            // which need not match slot order.
            for (int i = 0; i < mItemList.Count; i++)
            {
                InitItem(mItemList[i], i);
            }
        }

        void InitInfo()
        {
            HeroPalaceGroupData data = HeroPalaceModel.Instance.FindGroupDataByID(mCurGroupID);
            mGroupNameText.text = data.mName;
            // Writes the shown group id back to the model.
            HeroPalaceModel.Instance.mCurGroupID = mCurGroupID;
        }

        void InitItem(Transform item, int index)
        {
            HeroPalaceItem palaceItem = item.GetComponent<HeroPalaceItem>();
            palaceItem.InitData(mHeroPalaceDatas[index], mCurGroupID, this);
        }

        void CloseClick()
        {
            //清除小红点功能
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.HeroPalaceMainRedPoint);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceWindow);
        }

        /// <summary>
        /// 
        /// 开启分组
        /// </summary>
        void OpenGroupClick()
        {
            // Refuses when every configured group is already open.
            if (HeroPalaceModel.Instance.mGroupDatas.Count + 1 > HeroPalaceModel.Instance.config.Count)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceTips9"), .5f);
                return;
            }
            // The current group count indexes the config of the next group; the server and the
            // refresh use the one-based id count + 1.
            int id = HeroPalaceModel.Instance.mGroupDatas.Count;
            int cost = HeroPalaceModel.Instance.config[id].openCost;
            string content = Lang.get("HeroPalaceTips7", cost);
            PopViewManager.Instance.ShowConfirmView2(content, "", "", false, (arg) =>
            {
                // The currency balance is checked when the dialog is confirmed, not when the
                // window opens.
                long rmbCount = PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb);
                if (rmbCount < cost)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip5"), .5f);
                    return;
                }
                GameNetBase.getNet<HeroPalaceNet>().HeroPalaceGroupUnlock(id + 1, () =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUnlickInEnt"), .5f);
                    RefreshView((long)(id + 1));
                });
            });
        }

        /// <summary>
        /// 改变分组
        /// </summary>
        void ChangeGroupClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroPalaceGroupWindow, ELoadType.Async, mCurGroupID,0);
        }

        /// <summary>
        /// 分组改名
        /// </summary>
        void ChangeNameClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroPalaceGroupChangeNameWindow, ELoadType.Async);
        }

        private void ChangeBtnsPos(int currentNum, float time, bool isTween = false, CallBack callBack = null)
        {
            if (!isCanDrag)
            {
                return;
            }
            mCurrentNum = currentNum;
            float scale = 1;
            // Wraps the step counter into 0..Count-1: with 10 entries, currentNum 1 gives 0 and
            // currentNum 0 gives 9.
            int index = (currentNum - 1 + mHeroPalaceDatas.Count) % mHeroPalaceDatas.Count;
            mIndex = index;
            if (mIndex <= 0)
            {
                mIndex = (mIndex + mHeroPalaceDatas.Count) % mHeroPalaceDatas.Count;
            }
            for (int i = 0; i < 10; i++)
            {
                // Slot i takes the anchor position and scale of rotated index (mIndex + i) %
                // Count.
                int newIndex = (mIndex + i) % mHeroPalaceDatas.Count;
                if (newIndex > mMin && newIndex < mMax)
                {
                    mBtns[i].SetActive(false);
                }
                else
                {
                    mBtns[i].SetActive(true);
                }
                scale = mScaleArr[newIndex];
                if (!isTween)
                {
                    mBtns[i].transform.localScale = new Vector3(scale, scale);
                    mBtns[i].transform.localPosition = mPosArr[newIndex];
                }
                else
                {
                    // All ten completions share the captured callBack, and nulling it after the
                    // first call means the chained step runs only once per move.
                    mBtns[i].transform.DOLocalMove(mPosArr[newIndex], time).OnComplete(() =>
                    {
                        if (callBack != null)
                        {
                            callBack();
                            callBack = null;
                        }
                    });
                    mBtns[i].transform.DOScale(new Vector3(scale, scale, 1), time);
                }
            }
        }
    }
}
