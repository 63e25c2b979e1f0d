/*
 * Drives the garrison tab of the city defence window: a row of formation tabs, sixteen army slots
 * plus one dragon slot for the selected formation, and two operation panels. UpdateData is the
 * entry point; it rebuilds the tabs, picks the current formation and then selects it through
 * OnBtnTeamClick, which fills the fight value, slots, tab highlight and buttons. The button
 * handlers that send server requests pass UpdateData as their callback, so the view redraws after
 * each reply. The m_bInit flag decides whether the next UpdateData re-reads the garrison team and
 * first asks the server to allocate all formations; OnReceieveFreiendRemove sets it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// 城防界面-占领
    /// </summary>
    public class CityDefence_Garrison
    {
        private GameObject m_objWgt;
        private CityDefenceWindow m_parent;

        private GameObject m_objTeamRoot;
        private GameObject m_objTeamTemp;
        private SpecArmyItem dragonItem; //玩家的神龙数据item
        private SpecArmyItem m_kArmament;//玩家的阵容

        private GameObject m_objStrategy;

        private GameObject m_objOpSelf;
        private AorButton m_btnSelfGarrison;
        private AorButton m_btnSelfCancel;
        private AorButton m_btnSelfEdit;
        private AorButton m_togSelfAutoSupply;
        private GameObject mAutoSupplyCheck;

        private GameObject m_objOpOther;
        private AorButton m_btnOtherGarrison;
        private AorButton m_btnOtherCancel;
        private AorButton m_btnOtherBack;

        private Text m_fighting;

        private FormationManager m_kFormationManager;
        /// <summary>
        /// Team tabs are created lazily as more formations appear and are never destroyed; surplus
        /// ones are only hidden.
        /// </summary>
        private List<SpecTeamItem> m_kTeamList = new List<SpecTeamItem>();
        /// <summary>
        /// Filled once in the constructor with sixteen slots; UpdateArmy passes each slot its list
        /// position as the formation position index.
        /// </summary>
        private List<SpecArmyItem> m_kArmyList = new List<SpecArmyItem>();
        //当前选择的对战队
        private int m_nCurTeamIndex;
        //是否初始化
        public bool m_bInit = true;
        
        public CityDefence_Garrison(GameObject obj, CityDefenceWindow parent)
        {
            m_objWgt = obj;
            m_parent = parent;

            m_objTeamRoot = UIUtils.GetChild(m_objWgt, "Team/Panel/Grid");
            m_objTeamTemp = UIUtils.GetChild(m_objWgt, "Team/TeamItem");
            // The template stays hidden; UpdateTeam clones it under the grid for each tab.
            m_objTeamTemp.SetActive(false);

            m_fighting = obj.transform.Find("FightValue/value").GetComponent<Text>();

            GameObject objArmy = UIUtils.GetChild(m_objWgt, "Army/temp");
            objArmy.SetActive(false);
            // Each slot is a clone of the hidden template placed under the template's own parent,
            // so all sixteen sit in the same layout.
            for (int i = 0; i < 16; i++)
            {
                SpecArmyItem data = new SpecArmyItem(UIUtils.AddChild(objArmy, objArmy.transform.parent));
                m_kArmyList.Add(data);
            }
            //神龙
            dragonItem = new SpecArmyItem(UIUtils.GetChild(m_objWgt, "maigcDragonItem"));

            m_objStrategy = UIUtils.GetChild(m_objWgt, "Army/Strategy");

            m_objOpSelf = UIUtils.GetChild(m_objWgt, "Op/Self");
            //布防
            m_btnSelfGarrison = UIUtils.GetChild<AorButton>(m_objOpSelf, "Btn_Garrison");
            m_btnSelfGarrison.onClick.AddListener(OnBtnSelfGarrisonClick);
            m_btnSelfCancel = UIUtils.GetChild<AorButton>(m_objOpSelf, "Btn_Cancel");
            m_btnSelfCancel.onClick.AddListener(OnBtnSelfCancelClick);
            //编辑
            m_btnSelfEdit = UIUtils.GetChild<AorButton>(m_objOpSelf, "Btn_Edit");
            m_btnSelfEdit.onClick.AddListener(OnBtnSelfEditClick);
            //自动补兵
            m_togSelfAutoSupply = UIUtils.GetChild<AorButton>(m_objOpSelf, "Tog_AutoSupply");
            // This checkmark object is shown or hidden to display the auto supply state of the
            // selected formation.
            mAutoSupplyCheck = UIUtils.GetChild(m_togSelfAutoSupply.gameObject, "Background/Checkmark");
            m_objOpOther = UIUtils.GetChild(m_objWgt, "Op/Friend");
            //布防
            m_btnOtherGarrison = UIUtils.GetChild<AorButton>(m_objOpOther, "Btn_Garrison");
            m_btnOtherGarrison.onClick.AddListener(OnBtnOtherGarisonClick);
            m_btnOtherCancel = UIUtils.GetChild<AorButton>(m_objOpOther, "Btn_Cancel");
            m_btnOtherCancel.onClick.AddListener(OnBtnOtherCancelClick);
            //召回
            m_btnOtherBack = UIUtils.GetChild<AorButton>(m_objOpOther, "Btn_Back");
            m_btnOtherBack.onClick.AddListener(OnBtnOtherBackClick);

            m_kFormationManager = FormationManager.Instance;
        }
        //收到召回好友部队协议回包
        public void OnReceieveFreiendRemove()
        {
            // Only sets the flag; the reload happens on the next UpdateData call.
            m_bInit = true;
        }
        public void UpdateData()
        {
            m_objWgt.SetActive(true);
            // Tabs are refreshed before selection so the tab for the chosen formation already
            // exists when OnBtnTeamClick highlights it.
            UpdateTeam();
            if (m_bInit)
            {//是否有初始化的值
                m_nCurTeamIndex = m_kFormationManager.GetGarrisonTeamPos();
            }
            // A position of 0 falls back to formation 1, for example when GetGarrisonTeamPos
            // returns 0.
            m_nCurTeamIndex = m_nCurTeamIndex == 0 ? 1 : m_nCurTeamIndex;
            if (m_bInit)
            {//如果是初始化
                // The flag is cleared before the request, so another UpdateData arriving before
                // the server reply takes the immediate branch instead of requesting again.
                m_bInit = false;
                // On the first refresh, selection is deferred to the allocation callback so the
                // slots are drawn from the allocated formations.
                m_kFormationManager.ServerOneKeyAllocateAllFormation(
                    () =>
                    {
                        OnBtnTeamClick(m_nCurTeamIndex);
                    }
                );
            }
            else
            {
                OnBtnTeamClick(m_nCurTeamIndex);
            }
            m_bInit = false;
        }

  
        private void UpdateTeam()
        {
            int formationCount = 0;
            int totalCount = m_kFormationManager.FormationDic.Count;
            // Each returned int is used both as a tab's formation index and as a FormationDic key.
            List<int> list = m_kFormationManager.GetFormationTeamByLockState(false);
            formationCount = list.Count;
            for (int i = 0; i < formationCount; i++)
            {
                // A new tab is only created when the list is shorter than the needed count;
                // existing tabs are reused and rebound to list[i].
                if (m_kTeamList.Count <= i)
                {
                    GameObject obj = UIUtils.AddChild(m_objTeamTemp, m_objTeamRoot.transform);
                    SpecTeamItem data = new SpecTeamItem(obj, this);
                    m_kTeamList.Add(data);
                }
                //玩家的数据
                {
                    m_kTeamList[i].UpdateData(list[i]);
                }
            }

            // Tabs beyond the current count stay in the list but are hidden, so they are reused if
            // the count grows again.
            for (int i = formationCount; i < m_kTeamList.Count; i++)
            {
                m_kTeamList[i].HideItem();
            }

        }

        private void UpdateArmy(int teamIndex)
        {
            for (int i = 0; i < m_kArmyList.Count; i++)
            {
                m_kArmyList[i].UpdateData(teamIndex, false, i);
            }
            // The dragon slot reads the formation's dragon id instead of a position.
            dragonItem.UpdateData(teamIndex, true);
        }

        private void UpdateOp()
        {
            // The self panel is shown when the selected index is a key in FormationDic; otherwise
            // the friend panel is shown instead.
            bool ifOpen = m_kFormationManager.FormationDic.ContainsKey(m_nCurTeamIndex);
            m_objOpSelf.SetActive(ifOpen);
            m_objOpOther.SetActive(!ifOpen);

            if (ifOpen)
            {
                FormationData fd = m_kFormationManager.FormationDic[m_nCurTeamIndex];
                // A formation already garrisoning shows only Cancel, any other state shows only
                // Garrison, so exactly one of the two is visible.
                if (fd.CurrentState == FormationState.Garrison)
                {//这个对战队是占领的情况
                    m_btnSelfGarrison.gameObject.SetActive(false);
                    m_btnSelfCancel.gameObject.SetActive(true);
                }
                else
                {
                    m_btnSelfGarrison.gameObject.SetActive(true);
                    m_btnSelfCancel.gameObject.SetActive(false);
                }
            }
        }

        public void Hide()
        {
            m_objWgt.SetActive(false);
        }

        private void OnBtnTeamClick(int teamIndex)
        {
            m_nCurTeamIndex = teamIndex; 

            int number = 0;
            // Fight value, slots and the auto supply checkmark are only refreshed for a formation
            // in FormationDic; otherwise they keep what the previous selection drew.
            if (m_kFormationManager.FormationDic.ContainsKey(teamIndex))
            {
                FormationData data = m_kFormationManager.FormationDic[teamIndex];
                // The fight value label shows the soldier count returned by GetSoldierInFormation.
                number = data.GetSoldierInFormation();
                m_fighting.text = number.ToString();

                UpdateArmy(teamIndex);
                mAutoSupplyCheck.SetActive(FormationManager.Instance.GetIsAutoSupply(m_nCurTeamIndex));
                m_togSelfAutoSupply.gameObject.SetActive(true);
            }

            for (int i = 0; i < m_kTeamList.Count; i++)
            {
                // Highlights the tab whose stored formation index matches and clears every other
                // tab, including hidden ones.
                m_kTeamList[i].Select(m_kTeamList[i].m_nFormationIndex == teamIndex);
            }

            UpdateOp();
            //自动补兵按钮相关
            m_togSelfAutoSupply.onClick.RemoveAllListeners();
            m_togSelfAutoSupply.onClick.AddListener(OnTogSelfAutoSupplyChange);

        }

        private void OnBtnSelfGarrisonClick()
        {
            FormationData data = m_kFormationManager.FormationDic[m_nCurTeamIndex];
            // If the formation cannot go out to battle, nothing is sent; the check is called with
            // true.
            if (!data.CanGoOutToBattle(true))
            {
                return;
            }
            // The request uses the formation's own id, not the tab index, and UpdateData redraws
            // after the reply.
            m_kFormationManager.SendGarrisonSetTeam(data.id, UpdateData);
        }

        private void OnBtnSelfCancelClick()
        {
            m_kFormationManager.SendGarrisonCancelTeam(UpdateData);
        }

        private void OnBtnSelfEditClick()
        {
            CallBack callback = () => { UpdateData(); };
            // The arguments are the view type, the selected formation index and the callback, so
            // the tab redraws when the formation window invokes it.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Sync,
                 new object[] { FormationShowViewType.FormationView, m_nCurTeamIndex,callback});
        }

        private void OnBtnTogMaskClick()
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip6"), 0.5f);
        }

        //自动补兵点击
        private void OnTogSelfAutoSupplyChange()
        {
            FormationData data = FormationManager.Instance.FormationDic[m_nCurTeamIndex];
            // Turning auto supply on needs at least one role in the formation; otherwise a tip is
            // shown and no request is sent. Turning it off is never blocked.
            if (!data.IsAutoSupply)
            {
                if(data.GetRoleList().Count.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationViewController_2"), 0.5f);
                    return;
                }
            }
            // Sends the inverse of the current state; the checkmark is updated only by the
            // UpdateData callback.
            m_kFormationManager.SendGarraySetAutoSUpplyArmy(m_nCurTeamIndex, !data.IsAutoSupply, UpdateData);
        }

        //好友驻防相关

        private void OnBtnOtherGarisonClick()
        {

        }

        private void OnBtnOtherCancelClick()
        {
            // Sends the same cancel request as the self panel's cancel button.
            m_kFormationManager.SendGarrisonCancelTeam(UpdateData);
        }

        private void OnBtnOtherBackClick()
        {
            // ConfirmSendFriendBack is passed as the callback of the confirm view.
            PopViewManager.Instance.ShowConfirmView(Lang.get("Formation_Tip3"), "", "", ConfirmSendFriendBack);
        }
        
        private void ConfirmSendFriendBack(object[] args)
        {
           
        }

        #region SpecData extension class

        /// <summary>
        /// One formation tab; the parent reads m_nFormationIndex to decide highlighting, and
        /// m_nData stays null until UpdateData(int) runs.
        /// </summary>
        private class SpecTeamItem
        {
            private GameObject m_objItem;
            private CityDefence_Garrison m_parent;
            private AorButton m_btnItem;
            private AorImage m_imgBtn;
            private GameObject m_SelectIcon;
            private Text m_txtName;
            private GameObject m_objLock;
            public int m_nFormationIndex;
            private FormationData m_nData;
            public SpecTeamItem(GameObject obj, CityDefence_Garrison parent)
            {
                m_objItem = obj;
                m_parent = parent;

                m_btnItem = UIUtils.GetChild<AorButton>(m_objItem, "btn");
                m_btnItem.onClick.AddListener(OnBtnTeamClick);
                m_imgBtn = UIUtils.GetChild<AorImage>(m_objItem, "itemSprite/panelIcon");
                m_SelectIcon = UIUtils.GetChild(m_objItem, "itemSprite/selectIcon");
                m_txtName = UIUtils.GetChild<Text>(m_objItem, "Text");
                m_objLock = UIUtils.GetChild(m_objItem, "LockDesc");
            }

            public void UpdateData(int formationIndex)
            {
                m_objItem.SetActive(true);
                m_objItem.name = formationIndex.ToString();
                m_nFormationIndex = formationIndex;
                // The label joins the localized formation text with the Chinese numeral of the
                // index, for example index 2 gives that text followed by the numeral for two.
                m_txtName.text =Lang.get("MSGQueue_Formation") + StringUtils.GetChineseNumDesc(formationIndex);

                m_nData = m_parent.m_kFormationManager.FormationDic[formationIndex];
                // A locked formation shows a gray icon and the lock description in place of the
                // name; an unlocked one shows the name in color.
                if (!m_nData.IsLocked())
                {
                    m_imgBtn.SetGray(false);
                    m_objLock.SetActive(false);
                    m_txtName.gameObject.SetActive(true);
                }
                else
                {
                    m_objLock.SetActive(true);
                    m_txtName.gameObject.SetActive(false);
                    m_imgBtn.SetGray(true);
                }
            }

            public void UpdateData(int formationIndex, OtherFormationData data)
            {
                m_objItem.SetActive(true);
                m_objItem.name = formationIndex.ToString();
                m_nFormationIndex = formationIndex;
                int formationCount = m_parent.m_kFormationManager.FormationDic.Count;
                // The label numbers the tab relative to FormationDic's count, so index 7 with 5
                // formations shows the numeral for 2. This overload does not set m_nData.
                m_txtName.text = StringUtils.GetChineseNumDesc(formationIndex - formationCount);

                m_imgBtn.SetGray(false);
            }

            public void Select(bool bSelect)
            {
                // Selection only swaps between two sprites in the city defence atlas and toggles
                // the select icon.
                m_imgBtn.LoadImage("Atlas/CityDefenceWindowAtlas/RGB", 
                    bSelect ? "TeamSelecy" : "UnTeamSelecy", null);
                m_SelectIcon.SetActive(bSelect);
            }

            public void HideItem()
            {
                m_objItem.SetActive(false);
            }

            private void OnBtnTeamClick()
            {
                // A null m_nData counts as unlocked, so the click goes straight to the parent.
                if (m_nData != null && m_nData.IsLocked())
                {
                    int star = 0;
                    int branch = 0;
                    int chapter = 0;
                    // GetLimitType fills the star, branch and chapter unlock values and returns
                    // which message form applies.
                    bool isType = m_nData.GetConfig().GetLimitType(out star, out branch, out chapter);
                    string text = "";
                    if (isType)
                    {
                        // The key is built from the chapter, and the argument is the star when the
                        // chapter is 0 and the branch otherwise; chapter 3 uses the key ending in
                        // 3 with the branch value.
                        text = Lang.get("Formation_TeamNotOpen_" + chapter, chapter == 0 ? star : branch);
                    }
                    else
                    {
                        // The other form uses a single multi key with both the star and the
                        // branch.
                        text = Lang.get("Formation_TeamNotOpen_multi", star, branch); 
                    }
                    PopViewManager.Instance.ShowFloatView(text, 0.5f);
                }
                else
                {
                    m_parent.OnBtnTeamClick(m_nFormationIndex);
                }
            }
        }

        /// <summary>
        /// One role slot, also used for the dragon slot; the team index is stored before UpdateRole
        /// reads it.
        /// </summary>
        private class SpecArmyItem
        {
            private GameObject m_objRoleInfo;
            private Text m_LevelText;

            private int m_nTeamIndex;

            public SpecArmyItem(GameObject obj)
            {
                m_objRoleInfo = UIUtils.GetChild(obj, "roleInfo");
                m_LevelText = UIUtils.GetChild<Text>(m_objRoleInfo, "Level/Text");
            }

            public void UpdateData(int teamIndex, bool isMagicDragon, int posIndex = 0)
            {
                m_nTeamIndex = teamIndex;
                UpdateRole(posIndex, isMagicDragon);
            }

            private void UpdateRole(int posIndex, bool isMagicDragon)
            {
                // Indexing throws when the team is not in FormationDic; the parent only calls
                // UpdateArmy for teams it has checked.
                FormationData detail = FormationManager.Instance.FormationDic[m_nTeamIndex];
                if (isMagicDragon)
                {
                    // The dragon is looked up by the formation's dragon id; with no dragon data
                    // the slot is hidden.
                    MagicDragonData data = MagicDragonModel.Instance.GetMagicDragonData(detail.mMagicDragonID);
                    if (data == null)
                    {
                        m_objRoleInfo.SetActive(false);
                        return;
                    }
                    m_objRoleInfo.GetComponent<RoleItem>().SetData(data);
                    m_LevelText.text = Lang.get("MagicDragon_Tab_10", data.lv.ToString());
                    m_objRoleInfo.SetActive(true);
                }
                else
                {
                    // Locked positions are hidden before PositionDataArray is read.
                    if(detail.IsPositionLocked(posIndex))
                    {
                        m_objRoleInfo.SetActive(false);
                        return;
                    }
                    PositionData positionData = detail.PositionDataArray[posIndex];

                    if (positionData.roleData != null)
                    {
                        m_objRoleInfo.SetActive(true);
                        m_LevelText.text = Lang.get("MagicDragon_Tab_10", positionData.roleData.Lv.ToString());
                        m_objRoleInfo.GetComponent<RoleItem>().SetData(positionData.roleData, true);
                    }
                    else
                    {
                        // An empty position clears the level text as well as hiding the slot, so
                        // no level from an earlier formation remains.
                        m_LevelText.text = "";
                        m_objRoleInfo.SetActive(false);
                    }
                }

            }

        }

        #endregion
    }



}
