/*
 * Lets the player pick a server at login. Up to two recent servers from LoginModel.Inst.NearList
 * are built as fixed rows, and LoginModel.Inst.ServerList is shown through a MyScrollList that
 * calls RefreshServerItem for each row. OnClickServer stores the chosen SDK_ServerListInfo, moves
 * the single shared selection marker onto the clicked row and fills in the intro text. Ensure
 * passes the choice to the callback given as the window's first start argument, then closes the
 * window.
 */
using System;
using HonorCore.Config;
using HonorCore.MiniJson;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
using HonorFore.App;

namespace GameLib
{
    public class ServerListWindow : AorWindowBase
    {
        /// <summary>
        /// Values of zero or more are ServerList indices. Recent rows store -(i + 1), so a recent
        /// choice never matches a scroll row index passed to RefreshServerItem.
        /// </summary>
        private int current_SelectedIndex = -1;

        AorButton mEnsure;
        AorButton mBtnServerHide;
        Transform mRecentlyContent;
        Transform mAllContent;
        Transform mSelectEffect;
        Text mHintTalk;
        Text IntroducePanel;
        GameObject ServerItemPref;
        SDK_ServerListInfo current_chooseInfo;
        CallBack<SDK_ServerListInfo> func;
        ServerChooseItem mDefaultChoose;
        private MyScrollList mAllServerMyScrollList;
        AorWindowBase m_AorWindowBase;
        protected override void OnStart()
        {
            base.OnStart();
            mRecentlyContent = transform.Find("root/LeftBounding/RecentlyServer/Content");
            mAllContent = transform.Find("root/LeftBounding/AllServer/Content");
            mAllServerMyScrollList = transform.Find("root/LeftBounding/AllServer").GetComponent<MyScrollList>();
            mSelectEffect = transform.Find("root/SelectEffect");
            mHintTalk = transform.Find("root/SelectEffect/Writing").GetComponent<Text>();
            IntroducePanel = transform.Find("root/RightBounding/Content").GetComponent<Text>();
            ServerItemPref = transform.Find("root/ServerItem").gameObject;
            m_AorWindowBase = transform.GetComponent<AorWindowBase>();
            object[] objs = m_AorWindowBase.StartArgs;
            // The opener must pass a CallBack<SDK_ServerListInfo> as the first start argument.
            func = objs[0] as CallBack<SDK_ServerListInfo>;
            mEnsure = transform.Find("root/Ensure").GetComponent<AorButton>();
            // Clearing the listeners first leaves exactly one handler on each button.
            mEnsure.onClick.RemoveAllListeners();
            mEnsure.onClick.AddListener(() => {
                if (current_chooseInfo != null)
                {
                    // Without a selection the window still closes, but the callback is not
                    // invoked.
                    func(current_chooseInfo);
                }            
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.ServerListWindow);            
            });
            mBtnServerHide = transform.Find("root/closeBtn").GetComponent<AorButton>();
            mBtnServerHide.onClick.RemoveAllListeners();
            mBtnServerHide.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.ServerListWindow);
            });
            InitServers();
        }

        void InitServers()
        {
            mDefaultChoose = null;
            for (int i = 0; i < Mathf.Min(2, LoginModel.Inst.NearList.Count); i++)
            {
                // The value is copied on each pass because all closures share a for loop's
                // variable; capturing i would give every button the final value.
                int SubstitudeIndex = i;//这个值必须在本作用域内各自是唯一的！
                GameObject item = UIUtils.AddChild(ServerItemPref, mRecentlyContent, true);
                ServerChooseItem tempComponent;
                tempComponent = item.AddComponent<ServerChooseItem>();
                tempComponent.InitData(LoginModel.Inst.NearList[i]);
                AorButton button = tempComponent.GetComponent<AorButton>();
                UIUtils.JustAddOneButtonEvent(button, () =>
                {
                    OnClickServer(tempComponent);
                    current_SelectedIndex = -(SubstitudeIndex + 1);
                });
                // The first recent server becomes the default. If NearList is empty, the default
                // stays null, the OnClickServer call below returns at once, and RefreshServerItem
                // picks the first listed row instead.
                if (mDefaultChoose == null)
                {
                    mDefaultChoose = tempComponent;
                }
                
            }
            mAllServerMyScrollList.StartUpdataDragInfo(LoginModel.Inst.ServerList.Count,RefreshServerItem,
         null, 0,null,null, true);
            OnClickServer(mDefaultChoose);
        }

        private void RefreshServerItem(Transform _Transform, int _Index)
        {
            ServerChooseItem tempComponent = _Transform.GetComponent<ServerChooseItem>();
            // A transform that already carries a ServerChooseItem is reused, so rows can come back
            // showing a different index.
            if (tempComponent == null)
            {
                tempComponent = _Transform.gameObject.AddComponent<ServerChooseItem>();
            }
            tempComponent.InitData(LoginModel.Inst.ServerList[_Index]);
            AorButton button = tempComponent.GetComponent<AorButton>();
            // Rebinds the click to this row's current data and index.
            UIUtils.JustAddOneButtonEvent(button, () =>
            {
                OnClickServer(tempComponent);
                current_SelectedIndex = _Index;
            });
            // The marker stays visible if this row is the selected index, or if the marker is
            // active and held by another row. If a reused row holds the marker but now shows a
            // different index, the marker is hidden: with selected index 4, row 7 still holding
            // the marker gets false.
            bool isFoucuMe = _Index == current_SelectedIndex || (mSelectEffect.parent != _Transform && mSelectEffect.gameObject.activeSelf);
            mSelectEffect.gameObject.SetActive(isFoucuMe);
            // When the selected index appears on a different transform, the marker moves onto it.
            if (_Index == current_SelectedIndex && mSelectEffect.parent != _Transform)
            {
                mSelectEffect.SetParent(_Transform);
                mSelectEffect.localPosition = Vector3.zero;
            }
            // The default is null here only when NearList is empty, so the first refreshed row
            // gets selected.
            if (mDefaultChoose == null)
            {
                mDefaultChoose = tempComponent;
                OnClickServer(mDefaultChoose);
            }
        }

        void OnClickServer(ServerChooseItem item)
        {
            if (item == null)
                return;
            current_chooseInfo = item.mServerData;
            mSelectEffect.gameObject.SetActive(true);
            mSelectEffect.SetParent(item.transform);
            mSelectEffect.localPosition = Vector3.zero;
            mHintTalk.text = "";
            SDK_ServerListInfo data = current_chooseInfo;
            // openTime is counted as seconds after 1970-01-01 shifted into the local time zone, so
            // openTime 3600 gives one hour after that local epoch.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime dt = startTime.Add(new TimeSpan(data.openTime * TimeSpan.TicksPerSecond));
            string timeStr = Lang.get("Login_server_notice2", dt.ToString("yyyy年MM月dd日 HH:mm"));
            string roleStr ="";
            // Servers without a role name show a localized placeholder instead.
            if (string.IsNullOrEmpty(data.userInfo.name))
            {
                roleStr = Lang.get("Login_server_notice3");
            }else
            {
                roleStr = data.userInfo.name;
            }
            string appName;
            // The SDK's app name is used only when running with the SDK and its AppInfo is
            // present; otherwise the localized name is used.
            if (Main.Inst.IsSDK && SDKHandler.inst.AppInfo != null)
            {
                 appName = SDKHandler.inst.AppInfo.appName;
            }else
            {
                appName = Lang.get("AppName");

            }
            IntroducePanel.text = Lang.get("Login_server_notice1", appName, timeStr, roleStr);
        }
    }
}
