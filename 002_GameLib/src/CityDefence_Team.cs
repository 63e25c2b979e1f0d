/*
 * Shows the friend formations held by FormationManager as a scrolling row of draggable team
 * entries, with sixteen role slots and a dragon slot for the selected team. UpdateData builds or
 * reuses one SpecTeamItem for each entry in the friend dictionary. It then reselects the current
 * team through OnBtnTeamClick, which asks the manager for that team's army and fills the fight
 * value and slots in the callback. UI indices are zero-based, and every manager call adds one.
 * Dropping a team entry near another requests a swap, and the recall button asks for confirmation
 * first; both reload the view in the manager's callback.
 */
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.events;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    // 阵容信息
    public class CityDefence_Team
    {

        // 武将站位信息
        private class SpecArmyItem
        {
            private GameObject m_objItem;  //武将格子
            private CityDefence_Team m_parent;
            private GameObject m_objRoleInfo;  //武将信息
            private Text m_LevelText;          //武将等级

            /// <summary>
            /// Zero-based team index; UpdateRole adds one before asking FormationManager, so index
            /// 0 reads friend data 1.
            /// </summary>
            private int m_nTeamIndex;         //阵容索引值

            /// <summary>
            /// 构造
            /// </summary>
            public SpecArmyItem(GameObject obj, CityDefence_Team parent)
            {
                this.m_objItem = obj;
                m_parent = parent;

                // The level text is looked up under roleInfo, so toggling roleInfo shows or hides
                // the level together with the role.
                m_objRoleInfo = UIUtils.GetChild(obj, "roleInfo", true);
                m_LevelText = UIUtils.GetChild<Text>(m_objRoleInfo, "Level/Text", true);
            }

            /// <summary>
            /// 刷新数据
            /// </summary>
            public void UpdateData(int teamIndex, int posIndex)
            {
                // Stored before UpdateRole because UpdateRole reads the team from this field
                // rather than from a parameter.
                m_nTeamIndex = teamIndex;

                UpdateRole(posIndex, false);
            }

            /// <summary>
            /// 刷新数据
            /// </summary>
            public void UpdateDragon(int teamIndex)
            {
                m_nTeamIndex = teamIndex;
                // The dragon slot ignores the position index; passing true makes UpdateRole read
                // DragonData instead of RoleList.
                UpdateRole(0, true);
            }

            #region      处理函数

            /// <summary>
            /// 更新武将信息
            /// </summary>
            private void UpdateRole(int posIndex, bool isMagicDragon)
            {
                // Fetched again on every call, so the slot reflects whatever FormationManager
                // holds at that moment; when there is no team data, the slot is hidden.
                OtherFormationData thisData = m_parent.m_kFormationManager.GetFriendData(m_nTeamIndex + 1);
                if (thisData == null)
                {
                    m_objRoleInfo.SetActive(false);
                    return;
                }

                if (isMagicDragon)
                {
                    if (thisData.DragonData == null)
                    {
                        m_objRoleInfo.SetActive(false);
                        return;
                    }

                    m_objRoleInfo.GetComponent<RoleItem>().SetData(thisData.DragonData);
                    // Lang.get fills the level into the localized pattern; the role path below
                    // uses the same key.
                    m_LevelText.text = Lang.get("MagicDragon_Tab_10", thisData.DragonData.lv.ToString());

                    m_objRoleInfo.SetActive(true);
                    return;
                }

                if (!thisData.IsPositionNull(posIndex))
                {
                    m_objRoleInfo.SetActive(false); //位置无武将，不显示
                    return;
                }

                // A position can still be missing from RoleList; the level text is then cleared as
                // well as hidden, so no level from an earlier team stays behind.
                if (thisData.RoleList.ContainsKey(posIndex))
                {
                    RoleSimpleData dingJunObj = thisData.RoleList[posIndex];
                    m_objRoleInfo.SetActive(true);
                    m_LevelText.text = Lang.get("MagicDragon_Tab_10", dingJunObj.Lv.ToString());
                    m_objRoleInfo.GetComponent<RoleItem>().SetData(dingJunObj, true);
                }
                else
                {
                    m_LevelText.text = "";
                    m_objRoleInfo.SetActive(false);
                }
            }

            #endregion
        }

        // 阵型信息
        private class SpecTeamItem
        {
            public GameObject m_objItem;

            private RectTransform m_kRectParent;
            private CityDefence_Team m_kParent;
            private AorUIEventListener m_kListener;

            private Transform m_Panel;

            private AorImage m_BtnImage;    //图标
            private GameObject m_Select;  //图标

            private Text m_txtName;       //阵容名字

            private OtherFormationData m_nData;   //信息

            public int m_nTeamIndex;

            /// <summary>
            /// True only between pointer down and pointer up; OnItemDragging ignores moves outside
            /// that span.
            /// </summary>
            private bool m_bDraging;

            /// <summary>
            /// Holds AorUIEventConfig.PosThreshold from drag start so drag end can put it back.
            /// </summary>
            private int noteInt;

            /// <summary>
            /// ChangeChildPos compares the world positions of the movable root panels through these
            /// and skips entries whose root is inactive.
            /// </summary>
            public bool IsActivePanel { get { return m_Panel.gameObject.activeSelf; } }
            public Vector3 PanelPos { get { return m_Panel.position; } }

            public SpecTeamItem(GameObject obj, CityDefence_Team parent, int teamIndex)
            {
                m_objItem = obj;
                m_kRectParent = m_objItem.GetComponent<RectTransform>();
                m_kParent = parent;
                m_nTeamIndex = teamIndex;
                m_kListener = m_objItem.GetComponent<AorUIEventListener>();

                // Pointer down starts a drag at once, so every press reparents the root until
                // pointer up restores it.
                m_kListener.onEventClick.AddListener(OnBtnItemClick);
                m_kListener.onEventDown.AddListener(OnItemDragStart);
                m_kListener.onEventDrag.AddListener(OnItemDragging);
                m_kListener.onEventUp.AddListener(OnItemDrapEnd);

                // root is the part that moves while dragging; the item itself stays in the grid
                // and keeps its layout slot.
                m_Panel = UIUtils.GetChild(m_objItem, "root", true).transform;
                m_Panel.localPosition = Vector2.zero;
                m_txtName = UIUtils.GetChild<Text>(m_objItem, "root/Panel/Text", true);

                m_BtnImage = UIUtils.GetChild<AorImage>(m_objItem, "root/itemSprite/panelIcon", true);
                m_Select = UIUtils.GetChild(m_objItem, "root/itemSprite/selectIcon", true);
            }

            public void Init(OtherFormationData data)
            {
                m_objItem.SetActive(true);

                m_nData = data;
                if (data != null)
                {
                    // The player's own formation gets a composed name, but its label is hidden;
                    // formations of other players show the owner's name.
                    if (data.RoleUid == PlayerModel.Inst.Uid)
                    {
                        m_txtName.text = string.Format("{0}{1}", Lang.get("MSGQueue_Formation"), StringUtils.GetChineseNumDesc(data.TeamId));
                        m_txtName.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_txtName.gameObject.SetActive(true);
                        m_txtName.text = data.PlayerName;
                    }
                    m_kListener.enabled = true;
                }
                else
                {
                    // Null data hides the whole entry; UpdateData uses this for entries beyond the
                    // current friend count.
                    m_objItem.SetActive(false);
                }
                // Puts the root back on its slot in case an earlier drag left it offset.
                m_Panel.localPosition = Vector3.zero;
            }

            private void OnItemDragStart(GameObject obj, PointerEventData pointerEventData)
            {
                m_bDraging = true;
                // Moves the root under ItemPanel, out of the scroll content, and turns the scroll
                // view off while dragging.
                m_kParent.SetPosAtTopLayer(m_Panel);
                noteInt = AorUIEventConfig.PosThreshold;
                // The threshold stays at 10 until OnItemDrapEnd restores the saved value.
                AorUIEventConfig.PosThreshold = 10;

            }

            private void OnItemDragging(GameObject obj, PointerEventData pointerEventData)
            {
                if (!m_bDraging) return;

                Vector2 mPos = Vector2.zero;
                // The screen point becomes a point local to ItemPanel, which matches the root's
                // local space once SetPosAtTopLayer has reparented it there.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_kParent.ItemPanel, pointerEventData.position, Main.Inst.GetManager<AorUIManager>().UICamera, out mPos);
                m_Panel.localPosition = mPos;
            }

            private void OnItemDrapEnd(GameObject obj, PointerEventData pointerEventData)
            {
                m_bDraging = false;
                // The swap target is chosen before the root is put back, because ChangeChildPos
                // reads the dropped root's position.
                m_kParent.ChangeChildPos(this);
                m_kParent.ResetLayer();
                //还原
                m_Panel.SetParent(m_objItem.transform, false);
                m_Panel.localPosition = Vector2.zero;
                AorUIEventConfig.PosThreshold = noteInt;
            }

            private void OnBtnItemClick(GameObject obj, PointerEventData eve)
            {
                m_kParent.OnBtnTeamClick(m_nTeamIndex);
            }

            public void Select(bool bSelect)
            {
                // The sprite name comes from the selection state, and the highlight object follows
                // the same flag.
                m_BtnImage.LoadImage("Atlas/CityDefenceWindowAtlas/RGB", bSelect ? "TeamSelecy" : "UnTeamSelecy");
                m_Select.SetActive(bSelect);
            }
        }

        /// <summary>
        /// 阵容列表
        /// </summary>
        private List<SpecTeamItem> m_kTeamList = new List<SpecTeamItem>();
        /// <summary>
        /// 站位列表
        /// </summary>
        private List<SpecArmyItem> m_kArmyList = new List<SpecArmyItem>();

        private GameObject m_objWgt;

        private CityDefenceWindow m_parent;
        private GameObject m_objTempTeam;  //阵容格子模板
        private Transform m_TeamItemParent; //阵容列表

        SpecArmyItem m_dragonItem;     //神龙位置

        AorText m_Fighting;    //战斗力
        public RectTransform ItemPanel { get { return m_ItemPanel; } }
        private RectTransform m_ItemPanel;    //层级
        private ScrollRect m_ScrollRect;      //滑动控件
        /// <summary>
        /// True on first show and after a friend is removed or a team is recalled; it makes the
        /// next UpdateData select team 0 instead of keeping the current team.
        /// </summary>
        public bool m_bInit = true;

        private AorButton m_btnOtherBack;    //召回按钮

        private FormationManager m_kFormationManager;

        /// <summary>
        /// Zero-based index of the selected team; OnBtnTeamClick sets it, and the recall flow reads
        /// it.
        /// </summary>
        private int m_nCurTeamIndex = 0;      //阵容

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="parent"></param>
        public CityDefence_Team(GameObject obj, CityDefenceWindow parent)
        {
            m_objWgt = obj;
            m_parent = parent;

            m_kFormationManager = FormationManager.Instance;

            m_objTempTeam = UIUtils.GetChild(m_objWgt, "Team/TeamItem", true);
            m_ScrollRect = UIUtils.GetChild<ScrollRect>(m_objWgt, "Team", true);
            m_TeamItemParent = UIUtils.GetChild(m_objWgt, "Team/Panel/Grid", true).transform;
            m_ItemPanel = UIUtils.GetChild<RectTransform>(m_objWgt, "Team/ItemPanel", true);

            // The template stays hidden, and each clone is added under the template's own parent.
            // This gives sixteen slots, which UpdateArmy fills with positions 1 to 16.
            GameObject template = UIUtils.GetChild(m_objWgt, "Army/temp", true);
            template.SetActive(false);
            for (int i = 0; i < 16; i++)
            {
                SpecArmyItem item = new SpecArmyItem(UIUtils.AddChild(template, template.transform.parent, true), this);
                m_kArmyList.Add(item);
            }

            GameObject miag = UIUtils.GetChild(m_objWgt, "maigcDragonItem", true);
            m_dragonItem = new SpecArmyItem(miag, this);

            m_Fighting = UIUtils.GetChild<AorText>(m_objWgt, "FightValue/value", true);

            m_btnOtherBack = UIUtils.GetChild<AorButton>(m_objWgt, "Op/Friend/Btn_Back", true);
            m_btnOtherBack.gameObject.SetActive(true);

            m_btnOtherBack.onClick.AddListener(OnBtnOtherBackClick);
        }

        public void UpdateData()
        {
            m_objWgt.SetActive(true);

            // Without a friend dictionary, no entries are built or hidden, but the selected team
            // is still refreshed, so the slots and fight value update.
            if (FormationManager.Instance.FriendFormationDic == null)
            {
                m_nCurTeamIndex = m_bInit ? 0 : m_nCurTeamIndex;
                //刷新UI
                OnBtnTeamClick(m_nCurTeamIndex);
                m_bInit = false;
                return;
            }

            //刷新订阅阵容信息
            for (int i = 0; i < FormationManager.Instance.FriendFormationDic.Count; i++)
            {
                // Entries are created only when the list is shorter than the dictionary and are
                // reused after that; the list never shrinks.
                if (m_kTeamList.Count <= i)
                {
                    GameObject go = UIUtils.AddChild(m_objTempTeam, m_TeamItemParent, true);
                    SpecTeamItem item = new SpecTeamItem(go, this, i);
                    m_kTeamList.Add(item);
                }
                // Entry i is built with team index i and fed friend data i + 1, so list position
                // and team index stay equal, which ChangeChildPos relies on.
                m_kTeamList[i].Init(FormationManager.Instance.GetFriendData(i + 1));
            }

            // Entries left over from a larger earlier list are hidden through Init(null).
            for (int i = FormationManager.Instance.FriendFormationDic.Count; i < m_kTeamList.Count; i++)
            {
                m_kTeamList[i].Init(null);
            }

            m_nCurTeamIndex = m_bInit ? 0 : m_nCurTeamIndex;
            //刷新UI
            OnBtnTeamClick(m_nCurTeamIndex);
            m_bInit = false;
        }

        public void Hide()
        {
            m_objWgt.SetActive(false);
        }

        public void SetPosAtTopLayer(Transform item)
        {
            // The enabled flag doubles as a guard: only a drag that finds the scroll view enabled
            // reparents, and ResetLayer re-enables it on release.
            if (m_ScrollRect.enabled)
            {
                // The world position is kept, so the root does not jump when it leaves the grid.
                item.SetParent(m_ItemPanel, true);
                m_ScrollRect.enabled = false;
            }
        }

        public void ResetLayer()
        {
            m_ScrollRect.enabled = true;
        }

        //切换子项   返回某个队伍
        private void ChangeChildPos(SpecTeamItem item)
        {
            // 转到某个队伍
            float shortDis = 0.8f;
            // 0.8 is a world-space cutoff, and the nearest active entry other than the dragged one
            // wins. Example: with others at 0.7 (index 1) and 0.5 (index 2), ret ends as 2.
            int ret = -1;
            for (int i = 0; i < m_kTeamList.Count; i++)
            {
                if (m_kTeamList[i].IsActivePanel && item.m_nTeamIndex != m_kTeamList[i].m_nTeamIndex)
                {
                    float dis = Vector3.Distance(m_kTeamList[i].PanelPos, item.PanelPos);
                    if (dis < shortDis)
                    {
                        shortDis = dis;
                        ret = i;
                    }
                }
            }

            if (ret >= 0)
            {
                // Both arguments are one-based, and the list index doubles as the team index, so
                // dragging team 0 onto index 2 sends (1, 3). Nothing changes locally until the
                // callback shows the tip and reloads.
                FormationManager.Instance.SendChangeTeamPos(item.m_nTeamIndex + 1, ret + 1, delegate
               {
                   PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip7"), 0.5f, 0f, false);
                   UpdateData();
               });
            }
        }

        public void OnReceieveFreiendRemove()
        {
            // Only sets the flag; the next UpdateData goes back to team 0.
            m_bInit = true;
        }

        //阵容按钮
        private void OnBtnTeamClick(int teamIndex)
        {
            m_nCurTeamIndex = teamIndex;

            int fightValue = 0;
            // Fight value and army slots are filled in the callback, which may run after this
            // method returns; the dragon slot and highlight below are updated right away.
            m_kFormationManager.GetGarrisonFriendArmy(teamIndex + 1, delegate (object arg)
            {
                OtherFormationData formationMangerData = arg as OtherFormationData;
                if (formationMangerData != null)
                {
                    // The displayed fight value is the team's AllSoliderCount.
                    fightValue = formationMangerData.AllSoliderCount;
                    m_Fighting.text = fightValue.ToString();
                    UpdateArmy(teamIndex);
                }
                else
                {
                    // Missing data still refreshes the slots, which then hide themselves.
                    m_Fighting.text = "0";
                    UpdateArmy(teamIndex);
                }
            });

            m_dragonItem.UpdateDragon(teamIndex);
            for (int i = 0; i < m_kTeamList.Count; i++)
            {
                // Only entries whose team index matches are highlighted; all others are set to the
                // unselected sprite.
                m_kTeamList[i].Select(m_kTeamList[i].m_nTeamIndex == teamIndex);
            }
        }

        private void UpdateArmy(int teamIndex)
        {
            for (int i = 0; i < m_kArmyList.Count; i++)
            {
                // Slot i shows position i + 1, so positions run from 1 to 16.
                m_kArmyList[i].UpdateData(teamIndex, i + 1);
            }
            m_dragonItem.UpdateDragon(teamIndex);
        }

        //撤回出战队伍
        private void OnBtnOtherBackClick()
        {
            OtherFormationData draftTroopInfo = m_kFormationManager.GetFriendData(m_nCurTeamIndex + 1);
            if (draftTroopInfo != null)
            {
                // Confirmation is offered only when the current team has data, and the answer goes
                // to ConfirmSendFriendBack.
                PopViewManager.Instance.ShowConfirmView(Lang.get("Formation_Tip3"), "", "", new CallBack<object[]>(ConfirmSendFriendBack), null, 0, new object[] { });
            }
        }

        //撤回出战队伍
        private void ConfirmSendFriendBack(object[] args)
        {
            // The team is read again at confirm time from m_nCurTeamIndex, so the request targets
            // whichever team is selected at that point.
            OtherFormationData draftTroopInfo = m_kFormationManager.GetFriendData(m_nCurTeamIndex + 1);
            // Sends the owner's uid, the team id and the player's city position as a string. On
            // reply, the view resets to team 0 and reloads.
            m_kFormationManager.SendGarrisonSendBackTeam(draftTroopInfo.RoleUid, draftTroopInfo.TeamId, MapModel.Instance.MyCityPosInt.ToString(), new CallBack(() =>
            {
                m_bInit = true;
                UpdateData();
            }));
        }
    }
}
