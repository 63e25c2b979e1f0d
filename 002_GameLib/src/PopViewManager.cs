using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Time;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Opens the client's popups. Sure/Confirm boxes are queued and shown one at a time in the
    /// PopWindow (the next one opens when the shown one reports StopShowPopView). Use and buy
    /// boxes open the PopIconWindow at once. Floating tips go to the FloatTipWindow, which stacks
    /// them; a tip with a play delay is sent when its delay runs out.
    /// </summary>
    public class PopViewManager : ModelBase
    {
        private static PopViewManager instance;

        public static PopViewManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PopViewManager();
                }
                return instance;
            }
        }

        private Queue<PopViewInfo> m_popQueue = new Queue<PopViewInfo>();
        private bool m_bShowingPop;
        private List<System.Action> m_delayFloatList = new List<System.Action>();

        #region 确认框
        /// <summary>
        /// A box with only the sure button.
        /// </summary>
        public void ShowPopView(string content, string title = "", string bottomTip = "", string sureText = "", long endTime = 0, params object[] args)
        {
            ShowPopView(content, title, bottomTip, sureText, null, args, true, endTime);
        }

        public void ShowPopView(string content, string title, string bottomTip, string sureText, CallBack<object[]> okHandler, object[] okArgs = null, bool showExitBtn = true, long endTime = 0, params object[] args)
        {
            PopViewInfo info = CreatePopInfo(PopView_Type.Sure, POP_TYPE.NONE, content, title, bottomTip, okHandler, okArgs, null, null, endTime);
            info.m_strSureText = sureText;
            info.m_bShowExitBtn = showExitBtn;
            AddPopView(info);
        }

        /// <summary>
        /// A sure box whose button shows a cost.
        /// </summary>
        public void ShowPopView(string content, string title, string bottomTip, string sureText, CallBack<object[]> okHandler, object[] okArgs, ResType costType, long costNum, long endTime = 0)
        {
            PopViewInfo info = CreatePopInfo(PopView_Type.Sure, POP_TYPE.NONE, content, title, bottomTip, okHandler, okArgs, null, null, endTime);
            info.m_strSureText = sureText;
            info.m_nCostType = costType;
            info.m_nCostNum = costNum;
            AddPopView(info);
        }

        /// <summary>
        /// A box with sure and cancel buttons. A box with an end time presses cancel by itself
        /// when that time (Unix seconds) comes.
        /// </summary>
        public void ShowConfirmView(string content, string title, string bottomTip = null, CallBack<object[]> okHandler = null, CallBack<object[]> cancelHandler = null, long endTime = 0, params object[] args)
        {
            AddPopView(CreatePopInfo(PopView_Type.Confirm, POP_TYPE.NONE, content, title, bottomTip, okHandler, args, cancelHandler, null, endTime));
        }

        public void ShowConfirmView(string content, string title, string bottomTip, CallBack<object[]> okHandler, object[] okArgs, CallBack<object[]> cancelHandler, object[] cancelArgs = null, long endTime = 0, params object[] args)
        {
            AddPopView(CreatePopInfo(PopView_Type.Confirm, POP_TYPE.NONE, content, title, bottomTip, okHandler, okArgs, cancelHandler, cancelArgs, endTime));
        }

        public void ShowConfirmView(string content, string title, string bottomTip, string sureText, string cancelText, CallBack<object[]> okHandler, CallBack<object[]> cancelHandler = null)
        {
            PopViewInfo info = CreatePopInfo(PopView_Type.Confirm, POP_TYPE.NONE, content, title, bottomTip, okHandler, null, cancelHandler, null, 0);
            info.m_strSureText = sureText;
            info.m_strCancelText = cancelText;
            AddPopView(info);
        }

        public void ShowConfirmView(string content, string title, string bottomTip, bool showExitBtn, CallBack<object[]> okHandler, CallBack<object[]> cancelHandler = null)
        {
            PopViewInfo info = CreatePopInfo(PopView_Type.Confirm, POP_TYPE.NONE, content, title, bottomTip, okHandler, null, cancelHandler, null, 0);
            info.m_bShowExitBtn = showExitBtn;
            AddPopView(info);
        }

        /// <summary>
        /// A confirm box that offers "don't show again". Once the player ticked it for this kind,
        /// the box is skipped and the sure handler runs at once.
        /// </summary>
        public void ShowConfirmView(POP_TYPE popType, string content, string title, string bottomTip, CallBack<object[]> okHandler, CallBack<object[]> cancelHandler = null)
        {
            if (PlayerPrefsManager.Instance.IsNotPop(popType))
            {
                if (okHandler != null)
                {
                    okHandler(null);
                }
                return;
            }
            AddPopView(CreatePopInfo(PopView_Type.Confirm, popType, content, title, bottomTip, okHandler, null, cancelHandler, null, 0));
        }

        /// <summary>
        /// A confirm box that goes before every queued box (used for the connection tips).
        /// </summary>
        public void ShowConfirmView2(string content, string title, string bottomTip, bool showExitBtn, CallBack<object[]> okHandler, CallBack<object[]> cancelHandler = null)
        {
            PopViewInfo info = CreatePopInfo(PopView_Type.Confirm, POP_TYPE.NONE, content, title, bottomTip, okHandler, null, cancelHandler, null, 0);
            info.m_bShowExitBtn = showExitBtn;
            List<PopViewInfo> waiting = new List<PopViewInfo>(m_popQueue);
            m_popQueue.Clear();
            m_popQueue.Enqueue(info);
            for (int i = 0; i < waiting.Count; i++)
            {
                m_popQueue.Enqueue(waiting[i]);
            }
            ShowNextPopView();
        }

        private PopViewInfo CreatePopInfo(PopView_Type type, POP_TYPE popType, string content, string title, string bottomTip, CallBack<object[]> okHandler, object[] okArgs, CallBack<object[]> cancelHandler, object[] cancelArgs, long endTime)
        {
            PopViewInfo info = new PopViewInfo();
            info.m_Type = type;
            info.m_PopType = popType;
            info.m_strContent = content;
            info.m_strTitle = title ?? "";
            info.m_strBottomTip = bottomTip;
            info.m_okHandler = okHandler;
            info.m_opArgs = okArgs;
            info.m_cancelHandler = cancelHandler;
            info.m_cancelArgs = cancelArgs;
            info.m_nEndTime = endTime;
            return info;
        }

        private void AddPopView(PopViewInfo info)
        {
            m_popQueue.Enqueue(info);
            ShowNextPopView();
        }

        private void ShowNextPopView()
        {
            if (m_bShowingPop || m_popQueue.Count == 0)
            {
                return;
            }
            m_bShowingPop = true;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.PopWindow, ELoadType.Async, m_popQueue.Dequeue());
        }

        /// <summary>
        /// Called by the pop window when it closes; the next queued box opens.
        /// </summary>
        public void StopShowPopView()
        {
            m_bShowingPop = false;
            ShowNextPopView();
        }
        #endregion

        #region 物品使用/购买框
        /// <summary>
        /// Asks how many of an item to use (or sell); the handler gets the chosen count.
        /// </summary>
        public void ShowUsePopView(ItemData itemData, int maxNum, int initNum, string bottomTip, bool showNumAdjust, string sureText, CallBack<int, object[]> useHandler)
        {
            PopViewInfo info = new PopViewInfo();
            info.m_Type = PopView_Type.Confirm;
            info.m_strTitle = itemData.name;
            info.m_strItemName = itemData.name;
            info.m_ItemData = itemData;
            info.m_nItemNum = itemData.count;
            info.m_nMaxNum = maxNum;
            info.m_nInitNum = initNum;
            info.m_strBottomTip = bottomTip;
            info.m_bShowNumAdjust = showNumAdjust;
            info.m_strSureText = sureText;
            info.m_buyHandler = useHandler;
            info.m_BuyType = BuyPopType.Normal;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.PopIconWindow, ELoadType.Async, info);
        }

        /// <summary>
        /// Asks how many goods to buy; the cost is per unit and the handler gets the chosen count.
        /// </summary>
        public void ShowBuyPopView(object goods, int itemNum, string itemName, BuyPopType buyType, int maxNum, ResType costType, long costNum, bool showNumAdjust, string sureText, CallBack<int, object[]> buyHandler, CallBack<object[]> cancelHandler = null, string bottomTip = "", string sureBtnTip = "")
        {
            PopViewInfo info = new PopViewInfo();
            info.m_Type = PopView_Type.Confirm;
            info.m_strTitle = itemName;
            info.m_strItemName = itemName;
            info.m_ItemData = goods;
            info.m_nItemNum = itemNum;
            info.m_nInitNum = 1;
            info.m_nMaxNum = maxNum;
            info.m_BuyType = buyType;
            info.m_nCostType = costType;
            info.m_nCostNum = costNum;
            info.m_bShowNumAdjust = showNumAdjust;
            info.m_strSureText = sureText;
            info.m_buyHandler = buyHandler;
            info.m_cancelHandler = cancelHandler;
            info.m_strBottomTip = bottomTip;
            info.m_strSureBtnTip = sureBtnTip;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.PopIconWindow, ELoadType.Async, info);
        }
        #endregion

        #region 飘字
        /// <summary>
        /// A floating text tip; delay is how long it shows, playDelay how long it waits first.
        /// </summary>
        public void ShowFloatView(string content, float delay = 0.5f, float playDelay = 0f, bool lockScreen = false)
        {
            FloatInfo info = CreateFloatInfo(FloatTipType.Text, delay, playDelay, lockScreen, false);
            info.m_strContents.Add(content);
            ShowFloat(info);
        }

        /// <summary>
        /// Shows at once the tips still waiting on their play delay (as the player enters the
        /// game); with keepDelay they go on waiting.
        /// </summary>
        public void ShowFloatView(bool keepDelay)
        {
            if (keepDelay)
            {
                return;
            }
            foreach (System.Action show in m_delayFloatList.ToArray())
            {
                TimerManager.RemoveTimer(show);
                show();
            }
        }

        /// <summary>
        /// A floating tip listing gained items with their counts.
        /// </summary>
        public void ShowFloatView(List<ItemData> items, float delay, bool lockScreen)
        {
            FloatInfo info = CreateFloatInfo(FloatTipType.Item, delay, 0f, lockScreen, false);
            info.m_ItemList = items;
            ShowFloat(info);
        }

        /// <summary>
        /// A text tip shown alone: the tips on screen finish when it shows. With isDelay it waits
        /// playDelay seconds first.
        /// </summary>
        public void ShowFloatView_Alone(string content, bool lockScreen, bool aloneShow = true, bool isDelay = false, float delay = 0.5f, float playDelay = 0f)
        {
            FloatInfo info = CreateFloatInfo(FloatTipType.Text, delay, isDelay ? playDelay : 0f, lockScreen, aloneShow);
            info.m_strContents.Add(content);
            ShowFloat(info);
        }

        public void ShowFloatView_Alone(List<string> contents, bool lockScreen, bool aloneShow = true)
        {
            FloatInfo info = CreateFloatInfo(FloatTipType.Text, 0.5f, 0f, lockScreen, aloneShow);
            info.m_strContents.AddRange(contents);
            ShowFloat(info);
        }

        /// <summary>
        /// An attribute tip (name and value per line) shown alone.
        /// </summary>
        public void ShowFloatView_Alone(List<FloatAttrInfo> attrs, bool lockScreen, bool aloneShow = true)
        {
            FloatInfo info = CreateFloatInfo(FloatTipType.Attr, 0.5f, 0f, lockScreen, aloneShow);
            info.m_AttrList = attrs;
            ShowFloat(info);
        }

        /// <summary>
        /// Drops the tips still waiting for their play delay and finishes the ones on screen.
        /// </summary>
        public void ClearAloneShowFloatText()
        {
            for (int i = 0; i < m_delayFloatList.Count; i++)
            {
                TimerManager.RemoveTimer(m_delayFloatList[i]);
            }
            m_delayFloatList.Clear();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FloatTipClear, 0);
        }

        private FloatInfo CreateFloatInfo(FloatTipType type, float delay, float playDelay, bool lockScreen, bool aloneShow)
        {
            FloatInfo info = new FloatInfo();
            info.m_Type = type;
            info.m_nOffset = Vector3.zero;
            info.m_nDelay = delay;
            info.m_nPlayDelay = playDelay;
            info.m_bLockScreen = lockScreen;
            info.m_bAloneShow = aloneShow;
            return info;
        }

        private void ShowFloat(FloatInfo info)
        {
            if (info.m_nPlayDelay <= 0f)
            {
                OpenFloat(info);
                return;
            }
            System.Action show = null;
            show = () =>
            {
                m_delayFloatList.Remove(show);
                OpenFloat(info);
            };
            m_delayFloatList.Add(show);
            TimerManager.AddTimer(info.m_nPlayDelay, show, true, false);
        }

        /// <summary>
        /// The first tip opens the window (it reads the tip from its start arguments); while it
        /// is open, tips are handed over through FloatTipUpdate.
        /// </summary>
        private void OpenFloat(FloatInfo info)
        {
            if (ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.FloatTipWindow))
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FloatTipUpdate, info);
            }
            else
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FloatTipWindow, ELoadType.Async, info);
            }
        }
        #endregion

        public override void Dispose()
        {
            base.Dispose();
            for (int i = 0; i < m_delayFloatList.Count; i++)
            {
                TimerManager.RemoveTimer(m_delayFloatList[i]);
            }
            instance = new PopViewManager();
        }
    }
}
