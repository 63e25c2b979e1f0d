/*
 * Manages the network overlay that blocks input while server requests are outstanding, and drives
 * reconnection. Each Access event from ConnectManager raises a pending count, shows the mask and
 * restarts a 3 s timer. If requests are still pending when that timer fires, ShowLoading(false)
 * shows the spinner and arms a 6 s silent reconnect and a 10 s give-up dialog. Receive events
 * count down and clear everything at zero. Once isError is set, new accesses and reconnects are
 * ignored until the dialog is answered. SDK requests are counted separately and only toggle the
 * mask. All handlers and timers are removed in OnDestroy.
 */
using System;
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Enent;
using HonorCore.Net;
using HonorFore.Asset;
using HonorCore.Time;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 游戏网络通讯界面。
    /// 包括链接和等待服务器返回时的等待界面
    /// 断线重连的逻辑
    /// </summary>
    public class GameNetTipsView : AorWindowBase
    {
        /// <summary>
        /// Kept apart from mAccessMsgCount; it only drives the mask, never the spinner or timers.
        /// </summary>
        int mSDKAccessMsgCount;                // 通过SDK访问服务器的计数器
        int mAccessMsgCount = 0;    // 访问服务器的消息计数器
        /// <summary>
        /// True while the reconnect dialog is up; it blocks OnAccessMsg and OnReConnet, and makes
        /// ShowLoading(false) only clear.
        /// </summary>
        bool isError = false;
        private Transform mask;     // 镂空的遮罩
        private Transform loading;
        protected override void OnStart()
        {
            base.OnStart();

            mask = this.transform.Find("mask");
            loading = this.transform.Find("effect");
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Access, OnAccessMsg);
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Receive, OnReceiveMsg);
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.ReceiveErrorMsg, OnReceiveMsgError);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.OnUserLoginOut, OnUserLoginOut);
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.OnSDKAccess, OnSDKAccessMsg);
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.OnSDKReceive, OnSDKReceiveMsg);
        }

        void OnUserLoginOut(params object[] args)
        {
            isError = false;
            GameNetBase.isReCounecting = false;
            mAccessMsgCount = 0;
            ConnectManager.Instance().factory.DisposeAllConnects();  // 销毁所有socket连接
            HonorCore.Net.DataAccess.getInstance().clear(); //清空访问队列
            ShowLoading(true);
        }

        void OnAccessMsg(params object[] args)
        {
            // Unity's overloaded == makes this true once the component is destroyed, since events
            // can still arrive after that.
            if (isError || this == null)
            {
                return;
            }
            mAccessMsgCount++;
            mask.gameObject.SetActive(true);
            // Removing first keeps only one pending timer, restarted from the latest access.
            TimerManager.RemoveTimer(OnTimerShowUI);
            TimerManager.AddTimer(3f, OnTimerShowUI, true, true);
        }
        void OnTimerShowUI()
        {
            // The spinner shows only if the mask is still up and no matching Receive came within
            // the 3 s.
            if (this != null && mask.gameObject.activeInHierarchy && mAccessMsgCount > 0)
            {
                ShowLoading(false);
            }
        }
        void ShowLoading(bool isClear)
        {
            if (isClear)
            {
                ClearShowLoading();
                return;
            }
            // With the error dialog open or no login, there is nothing to wait for, so the overlay
            // is cleared instead.
            if (isError || !GameNetBase.isLogin)
            {
                ClearShowLoading();
                return;
            }
            // After 6 s a silent reconnect is tried; at 10 s OnReConnetToShowTips gives up and
            // asks the user.
            TimerManager.AddTimer(6, OnReConnet, true, true);
            TimerManager.AddTimer(10, OnReConnetToShowTips, true, true);
            loading.gameObject.SetActive(true);
            // The view moves to the last sibling so it draws above the other UI under the same
            // parent.
            this.transform.SetSiblingIndex(this.transform.parent.childCount - 1);
            // Once the effect is parented under loading it holds more than one child, so later
            // shows do not load it again.
            if (loading.childCount <= 1)
            {
                ResourceTool.CreatObj("Effect/uiEffect/GameNetTips_Effect/GameNetTips_Effect", (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    // If the view was destroyed while loading, the new object is destroyed rather
                    // than parented.
                    if (this == null)
                    {
                        UnityEngine.Object.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(loading, false);
                }
                , ELoadType.Default,true);
            }
        }

        void ClearShowLoading()
        {
            TimerManager.RemoveTimer(OnTimerShowUI);
            TimerManager.RemoveTimer(OnReConnetToShowTips);
            TimerManager.RemoveTimer(LoginError);
            TimerManager.RemoveTimer(OnReConnet);
            mask.gameObject.SetActive(false);
            loading.gameObject.SetActive(false);
        }

        /// <summary>
        /// Drops all sockets, clears the overlay and marks reconnecting. Confirming the dialog
        /// releases the game if the player was logged in.
        /// </summary>
        void LoginError()
        {
            mAccessMsgCount = 0;
            ConnectManager.Instance().factory.DisposeAllConnects();  // 销毁所有socket连接

            ShowLoading(true);
            GameNetBase.isReCounecting = true;
            GameNetBase.isCounectEd = false;
            PopViewManager.Instance.ShowPopView(Lang.get("Common_Net_Tips2"), "", "", Lang.get("Common_Sure"), (o) =>
            {
                isError = false;
                GameNetBase.isReCounecting = false;
                if (GameNetBase.isLogin)
                {
                    AppMain.Instance.ReleaseGame();
                }
            });
        }

        /// <summary>
        /// 说明确定要断线重连了
        /// </summary>
        public void OnReConnetToShowTips()
        {
            // Set first so access events and reconnect timers are ignored while the dialog is
            // open.
            isError = true;
            ConnectManager.Instance().factory.DisposeAllConnects();  // 销毁所有socket连接

            Main.Inst.GlobalEvent.DispatchEvent(eName.OnConnectOut);

            mAccessMsgCount = 0;

            // The message depends on whether a connection had been made; it must be read before
            // isCounectEd is reset below.
            string tips = GameNetBase.isCounectEd ? Lang.get("Common_Net_Tips") : Lang.get("Common_Net_Tips3");

            ShowLoading(true);
            GameNetBase.isReCounecting = true;
            GameNetBase.isCounectEd = false;
            PopViewManager.Instance.ShowConfirmView2(tips, "", "", false,(args) =>
            {
                //  断线重连相关
                isError = false;
                // Retry clears the error, restarts the spinner with its 6 s and 10 s timers, and
                // reconnects at once.
                ShowLoading(false);
                OnReConnet();
            },
            (args) =>
            {
                // The other button gives up: it clears the flags and releases the game if logged
                // in.
                isError = false;
                GameNetBase.isReCounecting = false;
                if (GameNetBase.isLogin)
                {
                    AppMain.Instance.ReleaseGame();
                }
            });
        }
        /// <summary>
        /// 断线重连。
        /// </summary>
        public void OnReConnet()
        {
            if (isError)
            {
                return;
            }
            // On success it sends a Receive event, hides the overlay and zeroes the pending count;
            // on failure the running timers decide what follows.
            Main.Inst.ReConnectAndAccess((isSuccess) =>
            {
                if (isSuccess)
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNetEvent.Receive);
                    ShowLoading(true);
                    mAccessMsgCount = 0;
                }
            });
        }

        void OnReceiveMsg(params object[] args)
        {
            // Clamped at zero so extra replies cannot go negative: 2 accesses and 3 receives give
            // -1, which is reset to 0.
            mAccessMsgCount--;
            if (mAccessMsgCount <= 0)
            {
                mAccessMsgCount = 0;
                ShowLoading(true);
            }
        }
        /// <summary>
        /// 链接数据错误
        /// </summary>
        void OnReceiveMsgError(params object[] args)
        {
            string txt = args[0] as string;
            // The raw code is looked up as "Receive_error_<code>", and the looked-up text, not the
            // raw code, is then compared below.
            txt = Lang.get("Receive_error_" + txt);   //尝试获取配置  错误码
            if (txt == "no_login")
            {
                GameNetBase.isReCounecting = true;
                // This dialog blocks until closed; closing it releases the game if logged in.
                PopViewManager.Instance.ShowPopView(txt, "", "", "", (popArgs) =>
                {
                    isError = false;
                    GameNetBase.isReCounecting = false;
                    if (GameNetBase.isLogin)
                    {
                        AppMain.Instance.ReleaseGame();
                    }
                }, null, true);
            }
            else {
                PopViewManager.Instance.ShowPopView(txt, Lang.get("Receive_error"));
            }
        }

        void OnSDKReceiveMsg(params object[] args)
        {
            // Same clamping as OnReceiveMsg, but reaching zero hides only the mask.
            mSDKAccessMsgCount--;
            if (mSDKAccessMsgCount <= 0)
            {
                mSDKAccessMsgCount = 0;
                mask.gameObject.SetActive(false);
            }
        }

        void OnSDKAccessMsg(params object[] args)
        {
            if (this == null)
            {
                return;
            }
            mSDKAccessMsgCount += 1;
            mask.gameObject.SetActive(true);
        }

        protected override void OnDestroy()
        {
            // Timers and event handlers are removed so none runs against a destroyed view.
            TimerManager.RemoveTimer(OnTimerShowUI);
            TimerManager.RemoveTimer(OnReConnetToShowTips);
            TimerManager.RemoveTimer(LoginError);
            TimerManager.RemoveTimer(OnReConnet);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.OnSDKAccess, OnSDKAccessMsg);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.OnSDKReceive, OnSDKReceiveMsg);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Access, OnAccessMsg);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Receive, OnReceiveMsg);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.ReceiveErrorMsg, OnReceiveMsgError);
            GameNetBase.isReCounecting = false;
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnUserLoginOut, OnUserLoginOut);
            base.OnDestroy();
        }
    }
}
