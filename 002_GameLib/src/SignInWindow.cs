/*
 * Sign-in window that lists SignInData entries as SignInItem cells in a scroll list. OnStart
 * requests sign-in info from the server and fills the list when the reply arrives. It also
 * refreshes on SignInDataUpdate and requests the data again after a reconnect. Clicking a cell
 * either signs in for today, which updates the model and refreshes, or opens an item info panel.
 * OnDestroy removes the listeners added in OnStart.
 */
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    public class SignInWindow : AorWindowBase
    {
        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            // Found in OnAwake because RefreshListPanel needs it, and the server reply requested
            // in OnStart calls that method.
            myscrollList = m_Transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();
        }

        GridLayoutGroup m_GridLayoutGroup;
        List<SignInData> nowDataList;
        protected override void OnStart()
        {
            base.OnStart();

            var closeBtn = m_Transform.Find("Window#/Background/closeBtn/close").GetComponent<AorButton>();
            closeBtn.onClick.AddListener(delegate { CloseView(); });

            m_GridLayoutGroup = m_Transform.Find("Window#/Panel/ScrollList/Panel").GetComponent<GridLayoutGroup>();

            // The list stays empty until this reply arrives.
            GameNetBase.getNet<ActivityNet>().GetSignInInfo(delegate() { RefreshListPanel(); });

            Main.Inst.GlobalEvent.AddEvent(eName.SignInDataUpdate, SignInDataUpdate);

            // After a reconnect the local sign-in state may be out of date, so it is requested
            // again.
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Reconnect, OnReceiveReconnect);
        }

        void OnReceiveReconnect(params object[] args)
        {
            GameNetBase.getNet<ActivityNet>().GetSignInInfo(delegate() { RefreshListPanel(); });
        }

        public void RefreshListPanel()
        {
            nowDataList = SignInModel.Instance.SignInDataList;

            // The scroll list calls back once per visible cell index. Each cell is rescaled to
            // 0.75 and re-initialised, so reused cells always show their current entry.
            myscrollList.StartUpdataDragInfo(nowDataList.Count, (_trans, _index) =>
            {
                _trans.localScale = Vector3.one*0.75f;
                SignInItem uiRef = _trans.GetComponent<SignInItem>();
               uiRef.InitView((nowDataList[_index]), SignInBtn);
            }, "CommRes/Common/Items/SignInItem");
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SignInWindow);
        }

        void SignInDataUpdate(params object[] args)
        {
            RefreshListPanel();
        }

        void SignInBtn(SignInData data, Vector3 worldPostion)
        {
            // A claim is allowed when today is unsigned and this cell is unsigned, or whenever
            // CanKeepOn is set. Otherwise the click only shows item info.
            if ((!(SignInModel.Instance.TodaySigned) && (!data.Signed)) || SignInModel.Instance.CanKeepOn)
            {
                if (SignInModel.Instance.TodaySignInData == data)
                {
                    GameNetBase.getNet<ActivityNet>().SignInIn((erlArray) =>
                    {
                        var award = PlayerModel.Inst.ParseAward(erlArray
                            , 2);
                        GetAwardManager.Instance.ShowGetAwardWindow(award, AwardCloseType.AutoClose);
                        data.Signed = true;
                        // Signing adds 1 to SignedFlag, and meeting the VIP level adds 1 more,
                        // clamped to 2. For example, starting from 0 the flag becomes 2 with
                        // enough VIP and 1 without; starting from 1 with enough VIP it goes to 3
                        // and is clamped back to 2.
                        SignInModel.Instance.SignedFlag ++;

                        if (PlayerModel.Inst.VipLv >= data.mSignInConfig.VipLevel)
                        {
                            SignInModel.Instance.SignedFlag ++;
                            SignInModel.Instance.SignedFlag = Mathf.Clamp(SignInModel.Instance.SignedFlag, 0, 2);
                        }

                        // Other UI is notified first, then this list redraws from the updated
                        // model.
                        AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SignIn_Update);
                        RefreshListPanel();
                    });
                }
                else
                {
                    // A cell that is not today's shows info only when its id is above the current
                    // Index. For lower ids the click does nothing.
                    if (SignInModel.Instance.Index < data.mSignInConfig.id)
                    {
                        ItemInfoModel.Inst.OpenPanel(data.Data, worldPostion, true);
                    }
                }
            }
            else
            {
                ItemInfoModel.Inst.OpenPanel(data.Data, worldPostion, true);
            }
        }

        MyScrollList myscrollList;
        Transform m_Transform;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.SignInDataUpdate, SignInDataUpdate);

            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Reconnect, OnReceiveReconnect);
        }
    }
}
