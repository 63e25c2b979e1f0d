/*
 * Runs a three-tab city defence window for defence upgrade, garrison and team help, all built from
 * one info prefab that loads asynchronously. OnStart wires the close button and the PageTagManager
 * tab strip, then starts the prefab load. Only when the prefab arrives are the three panel
 * controllers built, the global events and timer registered, and the tab stored in
 * CityDefenceModel.CurShowTab shown. That model field is the shared state: tab changes write it,
 * UpdateTab and the event handlers read it, and closing resets it to the upgrade tab. OnDestroy
 * removes the same listeners and the timer.
 */
#region using

using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using HonorFore.Asset;
using UnityEngine.UI;

#endregion

namespace GameLib
{
    public class CityDefenceWindow : AorWindowBase
    {
        private PageTagManager m_PageTagManager;
        private AorText m_Title;

        private GameObject m_objInfoParent;

        private GameObject m_objInstrument;
        private CityDefence_Instrument m_kInstrument;

        private GameObject m_objGarrison;
        private CityDefence_Garrison m_kGarrison;

        private GameObject m_objTeam;
        private CityDefence_Team m_kTeam;

        private AorButton m_btnHide;

        private CityDefenceModel m_kModel;
        /// <summary>
        /// Maps tab index to tab kind: index 0 is upgrade, 1 garrison, 2 team. IndexOf converts a
        /// tag back to its index, so the order here must match the three icon lists built in
        /// OnStart.
        /// </summary>
        private List<CityDefenceTag> m_nTagType = new List<CityDefenceTag>();

        private Text m_txtBuilingLevel;
        /// <summary>
        /// Filled by RefreshRedPoint with one entry per tab object, in tab order.
        /// </summary>
        private List<RedPointPref> m_kRedPoint = new List<RedPointPref>();

        protected override void OnStart()
        {
            base.OnStart();
            m_kModel = CityDefenceModel.Instance;

            m_Title = transform.Find("Window#/title/value").GetComponent<AorText>();
            m_txtBuilingLevel = UIUtils.GetChild<Text>(gameObject, "Window#/title/Txt_Level");

            m_btnHide = UIUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn");
            m_btnHide.onClick.AddListener(CloseView);

            m_objInfoParent = UIUtils.GetChild(gameObject, "Window#/Info");

            // The three lists below are parallel: entry i of each describes tab i, in the same
            // order as m_nTagType.
            List<string> m_strTagTitle = new List<string>();
            List<string> m_strUnSelectIcon = new List<string>();
            List<string> m_strSelectIcon = new List<string>();

            m_strTagTitle = new List<string> { "", "", "" };
            m_strUnSelectIcon = new List<string> { "Unbtn_page_CD", "Unbtn_page_Stationed", "Unbtn_page_assist" };
            m_strSelectIcon = new List<string> { "btn_page_CD", "btn_page_Stationed", "btn_page_assist" };

            m_nTagType = new List<CityDefenceTag>() { CityDefenceTag.CityDefenceUpgrade, CityDefenceTag.Garrison, CityDefenceTag.Team };

            m_PageTagManager = UIUtils.GetChild<PageTagManager>(transform, "Window#/RightPageTagPref");
            m_PageTagManager.IconAtlasPath = "Atlas/CityDefenceWindowAtlas/RGB/CityDefenceWindowAtlas_RGB";
            m_PageTagManager.IconAtlasMatPath = "Atlas/CityDefenceWindowAtlas/RGB/CityDefenceWindowAtlasMat";
            m_PageTagManager.InitData(m_strTagTitle, m_strUnSelectIcon, m_strSelectIcon, OnTagChange, null, Vector3.zero, 0, true, "Atlas/CityDefenceWindowAtlas/RGB/CityDefenceWindowAtlas_RGB");
            // The Team tab's tag event goes to OnTabHelpDefence, which checks FriendFormationDic
            // before selecting that tab.
            m_PageTagManager.SetTagEvent(m_nTagType.IndexOf(CityDefenceTag.Team), OnTabHelpDefence);

            // Reads the tag objects that InitData just created, so it has to run after InitData.
            RefreshRedPoint();

            // The three panel controllers exist only after this callback runs. The listeners and
            // the timer are registered inside it, so every handler that touches m_kInstrument,
            // m_kGarrison or m_kTeam finds them already set.
            ResourceTool.CreatObj("TSUprefabs/CityDefenceView/CityDefenceView_Info", obj =>
            {
                if (null == obj)
                {
                    // A failed load returns before anything is registered, and the window then has
                    // no panels.
                    return;
                }

                //加载过程中界面关闭了
                if (this == null)
                {
                    // Unity's overloaded == makes a destroyed window compare equal to null. The
                    // loaded instance is destroyed here because its parent is gone.
                    Object.Destroy(obj);
                    return;
                }
                // Passing false keeps the prefab's local layout under the info parent instead of
                // its world position.
                obj.transform.SetParent(m_objInfoParent.transform, false);

                m_objInstrument = UIUtils.GetChild(obj, "Instrument");
                m_kInstrument = new CityDefence_Instrument(m_objInstrument, this);

                m_objGarrison = UIUtils.GetChild(obj, "Garrison");
                m_kGarrison = new CityDefence_Garrison(m_objGarrison, this);

                m_objTeam = UIUtils.GetChild(obj, "Team");
                m_kTeam = new CityDefence_Team(m_objTeam, this);

                AppMain.Instance.GlobalEvent.AddEvent(eNameUI.CityDefenceView_Upgrade, OnReceiveUpdate);
                AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
                AppMain.Instance.GlobalEvent.AddEvent(eName.OnReconnectGetInfoBack, OnReceiveUpdate);
                AppMain.Instance.GlobalEvent.AddEvent(eName.Garrison_AddFriend, OnReceiveUpdate);
                AppMain.Instance.GlobalEvent.AddEvent(eName.Garrison_RemoveFriend, OnReceiveFriendRemoveGarray);
                AppMain.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveUpdate);
                AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold);
                // Registers UpdateTimer with an interval of 1. OnDestroy removes it.
                HonorCore.Time.TimerManager.AddTimer(1, UpdateTimer, false);

                // If the stored tab is index 0, UpdateTab shows it directly. Otherwise the stored
                // tab is selected through the tab strip by its index.
                if (m_nTagType.IndexOf(m_kModel.CurShowTab) == 0)
                {
                    UpdateTab();
                }
                else
                {
                    int index = m_nTagType.IndexOf(m_kModel.CurShowTab);
                    m_PageTagManager.TagClick(index);
                }
                AorButton.IsDisableAllBtn = false;
            }, ELoadType.Async, true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            HonorCore.Time.TimerManager.RemoveTimer(UpdateTimer);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.CityDefenceView_Upgrade, OnReceiveUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnReconnectGetInfoBack, OnReceiveUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Garrison_AddFriend, OnReceiveUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Garrison_RemoveFriend, OnReceiveFriendRemoveGarray);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);

            // m_kGarrison stays null when the prefab never loaded, so this check guards the field
            // access.
            if (m_kGarrison != null && !m_kGarrison.m_bInit)
            {
                FormationManager.Instance.SetOpenGarrisonRecord();
            }
        }

        /// <summary>
        /// 刷新红点
        /// </summary>
        private void RefreshRedPoint()
        {
            // Only the first tab's red point gets a type (CityDefenceMainRed). The other tabs' red
            // points are stored but never initialised here.
            List<GameObject> objs = m_PageTagManager.GetTagObjects();
            for (int i = 0; i < objs.Count; i++)
            {
                RedPointPref red = UIUtils.GetChild<RedPointPref>(objs[i], "UnSelect/RedPointPref");
                if (i == 0)
                {
                    red.Init(RedPointType.CityDefenceMainRed);
                }
                m_kRedPoint.Add(red);
            }
        }

        private void UpdateGold(params object[] args)
        {
            // args[0] must be a ResType. Only Res_Rmb changes refresh the instrument panel; every
            // other resource is ignored.
            ResType type = (ResType)args[0];
            if (type != ResType.Res_Rmb)
            {
                return;
            }
            m_kInstrument.Refresh();
        }

        private void UpdateTimer()
        {
            // While the model's CurUpgradeId is 0 the tick does nothing. Otherwise the instrument
            // panel's OnUpdate runs on each tick.
            if (0 == m_kModel.CurUpgradeId)
            {
                return;
            }
            m_kInstrument.OnUpdate();
        }

        private void OnReceiveUpdate(params object[] args)
        {
            UpdateTab();
        }

        private void OnReceiveVipFreeReachUpdate(params object[] args)
        {
            // args[0] must be an MSGQueueType. Only the DefensiveWall queue triggers a refresh.
            MSGQueueType queueType = (MSGQueueType)args[0];
            if (queueType == MSGQueueType.DefensiveWall)
            {
                UpdateTab();
            }
        }
        private void OnReceiveFriendRemoveGarray(params object[] args)
        {
            // The garrison panel always learns of the removal. The tip and the data refresh happen
            // only when the Garrison or Team tab is showing, and nothing is shown on the upgrade
            // tab.
            m_kGarrison.OnReceieveFreiendRemove();
            if (m_kModel.CurShowTab == CityDefenceTag.Garrison)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_FriendRemoveGarray"), 0.5f);
                m_kGarrison.UpdateData();
            }
            else if (m_kModel.CurShowTab == CityDefenceTag.Team)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_FriendRemoveGarray"), 0.5f);
                m_kTeam.UpdateData();
            }
        }
        private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            // The index from the tab strip is mapped to a tag through m_nTagType before it is
            // stored in the model.
            m_kModel.CurShowTab = m_nTagType[index];
            UpdateTab();
        }

        private void UpdateTab()
        {
            // Each branch sets the title, shows one panel and hides the other two. Only the
            // upgrade tab shows the wall level; the others clear it. A tag outside these three
            // leaves the view unchanged.
            if (m_kModel.CurShowTab == CityDefenceTag.CityDefenceUpgrade)
            {
                m_Title.text = Lang.get("Map_Func_Name_40");

                int lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall);
                m_txtBuilingLevel.text = Lang.get("Common_Level_4", lv);
                m_kInstrument.UpdateList();
                m_kInstrument.OnUpdate();
                m_kGarrison.Hide();
                m_kTeam.Hide();
            }
            else if (m_kModel.CurShowTab == CityDefenceTag.Garrison)
            {
                m_Title.text = Lang.get("Map_Func_Name_38");
                m_txtBuilingLevel.text = "";
                m_kInstrument.Hide();
                m_kGarrison.UpdateData();
                m_kTeam.Hide();
            }
            else if (m_kModel.CurShowTab == CityDefenceTag.Team)
            {
                m_Title.text = Lang.get("Map_Func_Name_36");
                m_txtBuilingLevel.text = "";
                m_kInstrument.Hide();
                m_kGarrison.Hide();
                m_kTeam.UpdateData();
            }
        }

        public void ShowGarrisonTag()
        {
            // Index 1 is Garrison's position in m_nTagType, so this literal has to follow any
            // reordering of that list.
            m_PageTagManager.TagClick(1);
        }

        /// <summary>
        /// 点击帮助防守文本，跳转到帮助防御tab
        /// </summary>
        public void OnTabHelpDefence()
        {
            // With no friend formations, a tip is shown and the current tab stays selected.
            if (FormationManager.Instance.FriendFormationDic.Count > 0)
            {
                m_PageTagManager.TagClick(m_nTagType.IndexOf(CityDefenceTag.Team));
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip8"), 0.5f);
            }
        }

        private void CloseView()
        {
            // OnStart reads CurShowTab, so resetting it here makes the next opening start on the
            // upgrade tab.
            m_kModel.CurShowTab = CityDefenceTag.CityDefenceUpgrade;


            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CityDefenceWindow);
        }
    }
}
