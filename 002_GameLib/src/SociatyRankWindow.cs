/*
 * Shows the alliance ranking list inside an alliance panel and lets the player search it by
 * alliance name. OnStart reparents the window under the Transform passed as its first start
 * argument and closes itself if that Transform or its parent is missing. It then wires the close
 * and search buttons and loads the first ranking page. Both the first load and a search replace
 * nowDataList and restart the same scroll list, whose RefreshItem callback binds each cell to
 * nowDataList by index. Clicking a cell opens either an alliance info window or a player info
 * window, depending on the entry's type.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class SociatyRankWindow : AorWindowBase
    {
        Transform m_parent;
        private Transform _Panel;
        List<RankData> nowDataList;
        private SociatySystemView m_SociatySystemView;
        InputField m_InputField;
        AorButton m_search;
        AorRawImage mBG;

        public override void OnAwake()
        {
            base.OnAwake();
            mBG = this.transform.GetChild<AorRawImage>("root/Background");
        }
        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_01");
            // StartArgs[0] must be a Transform; anything else becomes null here, and
            // SetParent(null) moves the window to the scene root before the check below closes it.
            m_parent = GetComponent<AorWindowBase>().StartArgs[0] as Transform;
            transform.SetParent(m_parent);

            // The grandparent is required because the system view is looked up on it.
            if (null == m_parent || null == m_parent.parent)
            {
                OnClickCloseBtn();
                return;
            }
            m_SociatySystemView = m_parent.parent.GetComponent<SociatySystemView>();

            AorButton closeButton = transform.Find("root/Background/closeBtn/close").GetComponent<AorButton>();
            closeButton.onClick.AddListener(OnClickCloseBtn);
            _Panel = transform.Find("root/Panel");
            m_InputField = _Panel.Find("search/InputField").GetComponent<InputField>();
            m_search = _Panel.Find("search/Btn").GetComponent<AorButton>();
            InitPanel(_Panel);

            // Clearing first leaves this lambda as the search button's only click handler.
            m_search.onClick.RemoveAllListeners();
            m_search.onClick.AddListener(() =>
            {
                // Checks run in this order. Spaces are stripped from the field and the search is
                // dropped, so the player must press again. Then an empty name is rejected, then a
                // name whose GameUtils input length exceeds 15.
                if (DenyWordModel.Instance.IsExistSpace(m_InputField.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0, false);
                    m_InputField.text = DenyWordModel.Instance.ReplaceSpace(m_InputField.text);
                    return;
                }

                if (string.IsNullOrEmpty(m_InputField.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_12"), 0.5f, 0, false);
                    return;
                }

                int length = GameUtils.GetStringInputLength(m_InputField.text);
                if (length > 15)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_3"), 0.5f, 0, false);
                    return;
                }

                // The reply holds a name array in element 0 and a data array in element 1. An
                // empty name array means no alliance matched, and the current list is left as it
                // was.
                GameNetBase.getNet<RankNet>().SearchSociatyRank(m_InputField.text, new CallBack<ErlArray>(
                    (ErlArray erlArray) =>
                    {
                        ErlArray nameArr = erlArray.Value[0] as ErlArray;
                        ErlArray dataArr = erlArray.Value[1] as ErlArray;
                        if (nameArr.Value.Length.Equals(0))
                        {
                            //联盟名字不存在
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyRankWindow_1"), 0.5f, 0, false);
                            return;
                        }
                        // The whole reply is parsed, not only dataArr. The result replaces
                        // nowDataList before the scroll list restarts with the new count, so
                        // RefreshItem then reads the search results.
                        nowDataList = RankModel.Inst.ParseSociatySearchData(erlArray);
                        MyScrollList _MyScrollList = _Panel.Find("ScrollList").GetComponent<MyScrollList>();
                        _MyScrollList.StartUpdataDragInfo(nowDataList.Count,
                            RefreshItem,
                            "TSUprefabs/SociatySystemView/Item/SociatyRankItem");
                    }));
            });
        }

        void InitPanel(Transform panel)
        {
            MyScrollList _MyScrollList = panel.Find("ScrollList").GetComponent<MyScrollList>();
            // Requests the ArmyGroup ranking with refer type Power and the arguments 1 and 50. The
            // callback stores the result in nowDataList and builds the scroll list with one cell
            // per entry.
            RankModel.Inst.GetRankListData(RankType.ArmyGroup, RankArmyGroupReferType.Power, 1, 50, _GetRankData =>
            {
                nowDataList = _GetRankData;
                _MyScrollList.StartUpdataDragInfo(nowDataList.Count,
                    RefreshItem,
                    "TSUprefabs/SociatySystemView/Item/SociatyRankItem");
            });

        }

        /// <summary>
        /// Called by the scroll list for a cell, with that cell's index into nowDataList.
        /// </summary>
        void RefreshItem(Transform t, int index)
        {
            SociatyRankItem item = t.GetComponent<SociatyRankItem>();
            item.InitView(nowDataList[index]);
            // Clearing first keeps a single click handler on the cell however many times it is
            // refreshed.
            item.GetComponent<HonorFore.GUI.AorUI.events.AorUIEventListener>().onEventClick.RemoveAllListeners();
            item.GetComponent<HonorFore.GUI.AorUI.events.AorUIEventListener>().onEventClick.AddListener((go, pointerData) =>
            {
                // The entry is read from nowDataList when clicked, so it follows whichever list is
                // current at that moment.
                RankData data = nowDataList[index];
                //是自己的联盟
                if (SociatySystemModel.Inst.MySociatyData.Uid == data.UID.ToString())
                {
                    return;
                }

                // Alliance entries fetch that alliance's details and open ArmyGroupInfoWindow.
                // Other entries are looked up as players and open OtherUserInfoView.
                if (RankModel.Inst.IsSociatyType(data.Type))
                {
                    GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(data.UID.ToString(),
                        new CallBack<ErlArray>(
                            (ErlArray erlArray) =>
                            {
                                SociatyData _SociatyData = new SociatyData(true);
                                _SociatyData.ParseOtherData(erlArray);
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmyGroupInfoWindow,
                                    ELoadType.Default, _SociatyData);
                            }));
                }
                else
                {
                    CommonModel.Inst.SendFindUserData(data.UID, new CallBack<UserData>((UserData serData) =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView,
                            ELoadType.Default, serData);
                    }));
                }
            });
        }



        void OnClickCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyRankWindow);
        }
    }
}
