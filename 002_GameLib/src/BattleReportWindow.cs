/*
 * Shows one mail report in a window and picks a layout from the mail's SourceType. OnStart reads
 * the window's start arguments and stores the first one in the static CurrentMailData. It hides
 * every report panel, and InitView then activates and fills the one panel that matches the mail.
 * Most Init methods point the shared ScrollRect at their panel and build a BattleReportData from
 * the mail. They then fill the send time, the theme line through InitDetailTheme, and sections
 * such as awards (InitAwardInfo), city walls and defence teams. The static _this lets GetThis
 * return the live window object until OnDestroy clears it.
 */
using BattleSystem;
using static BattleSystem.SLGBattle;

using DG.Tweening;

using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// Window component opened by ShowWindowManager under Def.eWindowType.BattleReportWindow. All
    /// view building happens once, in OnStart.
    /// </summary>
    public class BattleReportWindow : AorWindowBase
    {
        #region 变量

        /// <summary>
        /// Set to true by the review button just before the replay scene loads; nothing in this
        /// class sets it back to false.
        /// </summary>
        public static bool FromBattleReportView = false;

        #region 标题

        /// <summary>
        /// Points at the SendTime text of whichever panel InitView chose, so it is reassigned by
        /// each Init method that shows a time.
        /// </summary>
        private Text m_SendTime;

        #endregion 标题

        #region 按钮  

        private AorImage m_resultTittle;

        private GameObject m_BtnGrids;

        /// <summary>
        /// 统计
        /// </summary>
        private AorButton m_BtnStatistics;

        /// <summary>
        /// 分享
        /// </summary>
        private AorButton m_BtnShare;

        /// <summary>
        /// 查看
        /// </summary>
        private AorButton m_BtnReview;

        /// <summary>
        /// 复仇
        /// </summary>
        private AorButton m_BtnRevenge;

        #endregion 按钮

        #region 子界面

        /// <summary>
        /// Report sub-panels found in OnStart and deactivated there; InitView turns at most one of
        /// them back on.
        /// </summary>
        private Transform m_NullBattleReport;
        private Transform m_CollectReport;
        private Transform m_InvestigationReport;
        private Transform m_TransportSolderReport;
        private Transform m_LookForReport;

        private Transform m_Left;

        private Transform m_Right;

        /// <summary>
        /// Panel used only for AttackCity mails; it is filled by assigning the mail to its Data
        /// property rather than by code in this class.
        /// </summary>
        private CityAwardReport m_CityAwardReport;

        #endregion 子界面

        private bool m_modifyAwardPosition = true;

        private AorWindowBase m_AorWindow;

        /// <summary>
        /// Static, so it holds the mail of the most recently started window; opening another report
        /// window replaces it. Every Init method and button handler reads the mail from here.
        /// </summary>
        public static MailData CurrentMailData;
        /// <summary>
        /// Optional third start argument, invoked at the very end of OnStart once the view has been
        /// built.
        /// </summary>
        UnityEngine.Events.UnityAction m_OpenUIAction;

        #endregion 变量

        private Transform m_Transform;

        /// <summary>
        /// Built from CurrentMailData by the collect, investigation and patrol paths; it stays null
        /// for empty, transport and city-award reports. Its Award field is set to null after the
        /// award section has been rendered.
        /// </summary>
        private BattleReportData m_BattleReportData;

        /// <summary>
        /// Statistics rows built on the first statistics click and reused on later clicks.
        /// </summary>
        private List<BattleReportStatisticsWindow.BattleStatisticsData> m_BattleStatisticsDataList;

        /// <summary>
        /// 当前索引值
        /// </summary>
        int m_currentIndex;

        /// <summary>
        /// 页签管理
        /// </summary>
        private PageTagManager m_PageTagManager;

        /// <summary>
        /// Single ScrollRect shared by all panels; each path that needs scrolling reassigns its
        /// content to its own panel.
        /// </summary>
        private ScrollRect m_ScrollRect;

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private AorButton m_btnClose;

        private bool m_showRevengeBtn;

        /// <summary>
        /// Template objects cloned into formation grid cells for heroes and the dragon
        /// respectively.
        /// </summary>
        Transform mMailRoleItem;
        Transform mMailDragonItem;

        /// <summary>
        /// The order of steps matters: CurrentMailData must be set before InitView runs, and every
        /// panel is hidden before one is shown. The caller's action runs only after the view
        /// exists.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            m_Transform = transform;
            m_ScrollRect = m_Transform.Find("Window#/Panel").GetComponent<ScrollRect>();

            m_AorWindow = GetComponent<AorWindowBase>();
            object[] args = null;
            // The argument array given when the window was opened: index 0 is the mail, index 2 an
            // optional UnityAction; index 1 is not read here.
            args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BattleReportWindow);
            CurrentMailData = args[0] as MailData;

            // The action is read only when at least three arguments were passed; a missing or
            // non-UnityAction value leaves m_OpenUIAction null.
            if (args.Length > 2)
            {
                m_OpenUIAction = args[2] as UnityEngine.Events.UnityAction;
            }

            m_NullBattleReport = m_Transform.Find("Window#/Panel/NullBattleReport");
            m_CollectReport = m_Transform.Find("Window#/Panel/CollectReport");
            m_InvestigationReport = m_Transform.Find("Window#/Panel/InvestigationReport");
            m_LookForReport = m_Transform.Find("Window#/Panel/LookForReport");
            m_TransportSolderReport = m_Transform.Find("Window#/Panel/TransportSolderReport");

            m_btnClose = m_Transform.Find("Window#/UIFrameRoot/Background/closeBtn/close").GetComponent<AorButton>();
            this.mMailRoleItem = m_Transform.Find("Window#/Prefab/MailRoleItem");
            this.mMailDragonItem = m_Transform.Find("Window#/Prefab/MailDragonItem");

            m_CityAwardReport = m_Transform.Find("Window#/Panel/cityAwardReport").GetComponent<CityAwardReport>();

            UIUtils.JustAddOneButtonEvent(m_btnClose, Close);

            // All five panels start hidden so that InitView's single SetActive(true) decides what
            // is visible; the city award panel is not touched here.
            m_NullBattleReport.gameObject.SetActive(false);
            m_CollectReport.gameObject.SetActive(false);
            m_InvestigationReport.gameObject.SetActive(false);
            m_LookForReport.gameObject.SetActive(false);
            m_TransportSolderReport.gameObject.SetActive(false);

            m_currentIndex = 0;
            InitView();

            // Assigned after InitView, so GetThis returns null while the view is still being
            // built.
            _this = gameObject;

            m_OpenUIAction?.Invoke();
        }

        /// <summary>
        /// Closes through the manager by window type instead of destroying the object directly,
        /// letting the manager handle its own bookkeeping.
        /// </summary>
        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportWindow);
        }

        /// <summary>
        /// Clears the static reference so GetThis does not hand out a destroyed window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _this = null;
        }

        /// <summary>
        /// Picks one builder from the mail's SourceType; a source type not listed here leaves every
        /// panel hidden and the window empty.
        /// </summary>
        public void InitView()
        {
            switch (CurrentMailData.SourceType)
            {
                case MailSourceType.NullBattleReport:
                    InitNullBattleReport();
                    break;
                case MailSourceType.Collection:
                    InitCollectReport();
                    break;
                case MailSourceType.Investigation:
                    InitInvestigationReport();
                    break;
                case MailSourceType.Patrol:
                    InitLookForReport();
                    break;
                case MailSourceType.TransportSolder:
                    InitTransportSolderReport();
                    break;
                case MailSourceType.AttackCity:
                    // The city award panel receives the whole mail and fills itself; the
                    // ScrollRect content is left unchanged for this case.
                    m_CityAwardReport.gameObject.SetActive(true);
                    m_CityAwardReport.Data = CurrentMailData;
                    break;
            }
        }

        /// <summary>
        /// Splits a parsed award list into a resource row and a prop grid inside AwardScroll, then
        /// adjusts titles and sizes. When isBandit is true, erlArray must hold two award arrays:
        /// first-time awards at index 0 and ordinary ones at index 1.
        /// </summary>
        private void InitAwardInfo(Transform AwardScroll, ErlArray erlArray, Transform target, bool isBandit = false)
        {
            var layout = AwardScroll.GetComponent<LayoutElement>();
            AwardScroll.gameObject.SetActive(true);
            List<AwardData> list = null;
            // First-time awards are flagged isFirst and placed ahead of the ordinary ones. This
            // ordering and the flag decide which entries go to the prop grid and get the
            // first-kill mark.
            if (isBandit)
            {
                ///解析 奖励
                var fresh = PlayerModel.Inst.ParseAward((erlArray.Value[0] as ErlArray), 1);
                var odd = PlayerModel.Inst.ParseAward((erlArray.Value[1] as ErlArray), 1);

                list = new List<AwardData>();
                for (var i = 0; i < fresh.Count; i++)
                {
                    fresh[i].isFirst = true;
                    list.Add(fresh[i]);
                }

                for (var i = 0; i < odd.Count; i++)
                {
                    list.Add(odd[i]);
                }
            }
            else
            {
                list = PlayerModel.Inst.ParseAward(erlArray, 1);
            }
            var propList = new List<AwardData>();
            List<AwardData> resList = new List<AwardData>();
            // Entries with num 0 are dropped. A sid that belongs to ResType becomes a resource,
            // unless it is flagged first-time or has one of the listed types, in which case it is
            // shown as a prop. Any other sid is a prop. A repeated resource sid replaces the
            // stored amount rather than adding to it: sid 1 with 100 and then sid 1 with 40 leaves
            // one resource showing 40.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].num != 0)
                {
                    if (GameUtils.IdInEnum<ResType>((int)list[i].sid))
                    {
                        if (list[i].isFirst || list[i].type.Equals("corps_exp") || list[i].type.Equals("feats") || list[i].type.Equals("sociaty_num") || list[i].type.Equals("personal_num") || list[i].type.Equals("corps_money"))
                        {
                            propList.Add(list[i]);
                            continue;
                        }
                        else if (resList.Exists(v =>  v.sid == list[i].sid))
                        {
                            resList.Find(v => v.sid == list[i].sid).num = list[i].num;
                        }
                        else
                        {
                            resList.Add(list[i]);
                        }
                    }
                    else {
                        propList.Add(list[i]);
                    }
                }
            }

            ///资源
            var ResScroll = AwardScroll.Find("ResourcePanel/ResourceGrid");
            var bg = AwardScroll.Find("ResourcePanel/bg");
            var title = AwardScroll.Find("ResourcePanel/Title/Text").GetComponent<AorText>();
            // The extra suffix is appended to the title only when there are no resources to list.
            var tip = (resList.Count > 0) ? "" : Lang.get("BattleReportView_42");
            // Patrol reports use key BattleReportView_13 for the resource title; every other
            // source uses BattleReportView_40.
            title.text = Lang.get(CurrentMailData.SourceType == MailSourceType.Patrol ? "BattleReportView_13" : "BattleReportView_40") + tip;
            UIUtils.ClearChildren(ResScroll);
            var itemResObj = AwardScroll.Find("ResourcePrefab").gameObject;

            // With resources the row is 110 high and shows its background; with none it collapses
            // to 38, leaving just the title line.
            layout.minHeight = resList.Count > 0 ? 110 : 38;
            bg.gameObject.SetActive(resList.Count > 0);


            for (int i = 0; i < resList.Count; i++)
            {
                GameObject go = UIUtils.AddChild(itemResObj, ResScroll);
                AorRawImage image = go.transform.Find("Title").GetComponent<AorRawImage>();
                image.LoadImage(resList[i].GetItemData.baseData.alphaIcon);
                Text text = go.transform.Find("Value").GetComponent<Text>();
                // Only collection reports prefix non-negative amounts with "+". A collected 1500
                // becomes "+" followed by the formatted 1500, while an investigation shows the
                // formatted number alone. Negative amounts are never prefixed.
                if (resList[i].num >= 0)
                {
                    if (CurrentMailData.SourceType == MailSourceType.Collection)
                    {
                        text.text = "+" + GameUtils.NumToFormatString(resList[i].num);
                    }
                    else
                    {
                        text.text = GameUtils.NumToFormatString(resList[i].num);
                    }
                }
                else if (resList[i].num < 0)
                {
                    text.text = GameUtils.NumToFormatString(resList[i].num);
                }
            }

            ///道具
            var PropGrid = AwardScroll.Find("PropPanel/PropGrid");
            UIUtils.ClearChildren(PropGrid);

            for (int i = 0; i < propList.Count; i++)
            {
                int _index = i;
                // Prefab loading calls back later, so _index is a per-iteration copy and each item
                // binds its own entry. The this == null check uses Unity's destroyed-object
                // equality to skip items arriving after the window is gone.
                ItemPref.LoadPref((GameObject go) =>
                {
                    if (this == null) return;
                    ItemPref _item = go.GetComponent<ItemPref>();
                    _item.SetData(ItemData.GetNewItemData(propList[_index].sid, (string)null, propList[_index].num), true, false);
                    _item.ShowFirstKill(propList[_index].isFirst);
                    _item.ShowName(false,false,null);
                    _item.SetCountColor(Color.white);
                    go.transform.localScale=Vector3.one * 0.9f;
                }, PropGrid, ItemPref.ItemPrefType.prop);
            }

            // Scrolling on the prop grid's parent ScrollRect is turned off when fewer than seven
            // props are shown; with seven or more it keeps the prefab's setting.
            if (propList.Count < 7)
            {
                ScrollRect scl = PropGrid.parent.GetComponent<ScrollRect>();
                if (null != scl)
                {
                    scl.enabled = false;
                }
            }

            // The remaining layout steps run only once a BattleReportData has been built.
            if (m_BattleReportData == null)
                return;
            var rectTransform = target.GetComponent<RectTransform>();
            // Resets the panel's local position before its sections are resized.
            rectTransform.transform.localPosition = Vector3.zero;
            var dwonPanel = AwardScroll.Find("ResourcePanel");
            var upPanel = AwardScroll.Find("PropPanel");
            var h_dw = 0f;
            var h_up = 0f;
            var root = target.Find("root");
            Text title2 = null;
            // With no resources, the resource panel title is rewritten as BattleReportView_13 plus
            // a white suffix. Overflow mode keeps it on one line.
            if (resList.Count.Equals(0))
            {
                title2 = dwonPanel.Find("Title/Text").GetComponent<Text>();

                title2.supportRichText = true;
                title2.horizontalOverflow = HorizontalWrapMode.Overflow;
                title2.text = Lang.get("BattleReportView_13") + ColorTools.HandlerTextAddColor(Color.white, Lang.get("BattleReportView_42"));
                h_dw = (dwonPanel as RectTransform).sizeDelta.y - (dwonPanel.Find("Title") as RectTransform).sizeDelta.y;
            }
            // With no props, the panel's mask and background image are disabled so only its
            // rewritten title is drawn.
            if (propList.Count.Equals(0))
            {
                var mask = upPanel.GetComponent<Mask>();
                var image = upPanel.GetComponent<Image>();
                if (null != mask)
                {
                    mask.enabled = false;
                }
                if (null != image)
                {
                    image.enabled = false;
                }
                title2 = upPanel.Find("Title/Text").GetComponent<Text>();
                title2.supportRichText = true;
                title2.horizontalOverflow = HorizontalWrapMode.Overflow;
                title2.text = Lang.get("BattleReportView_15") + ColorTools.HandlerTextAddColor(Color.white, Lang.get("BattleReportView_42"));

                // For patrol reports the empty prop area is also collapsed: the report panel
                // shrinks by the BG height, and both BG and grid cells become zero-sized. A BG 200
                // high shortens the panel by 200.
                if (CurrentMailData.SourceType == MailSourceType.Patrol)
                {
                    RectTransform bg2 = upPanel.Find("BG") as RectTransform;
                    (m_LookForReport as RectTransform).sizeDelta -= new Vector2(0, bg2.sizeDelta.y);
                    bg2.sizeDelta = Vector2.zero;
                    PropGrid.GetComponent<GridLayoutGroup>().cellSize = Vector2.zero;
                }

                h_up = (upPanel as RectTransform).sizeDelta.y - (upPanel.Find("Title") as RectTransform).sizeDelta.y;
                h_dw += h_up;
            }
        }

        /// <summary>
        /// Handler for hyperlinks in the theme and transport texts. The link is passed to ChatModel
        /// first, then this window and the mail list are closed.
        /// </summary>
        private void OnJumpClick(string link)
        {
            ChatModel.Instance.OnClickSpecFuntion(link);
            Close();
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MailView);
        }

        /// <summary>
        /// The empty report cannot scroll. Its ScrollRect image and MaskPlus are disabled but kept,
        /// and InitDetailTheme is given m_BattleReportData while it is still null.
        /// </summary>
        private void InitNullBattleReport()
        {
            m_ScrollRect.enabled = false;
            m_ScrollRect.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = false;
            m_ScrollRect.gameObject.GetComponent<MaskPlus>().enabled = false;
            m_ScrollRect.content = m_NullBattleReport.transform as RectTransform;
            m_NullBattleReport.gameObject.SetActive(true);
            m_SendTime = m_NullBattleReport.Find("SendTime").GetComponent<Text>();
            m_SendTime.text = TimeUtils.GetTimeDescExtra(CurrentMailData.StartTime);
            InitDetailTheme(m_NullBattleReport.Find("ThemeRoot"));
        }

        /// <summary>
        /// Unlike the empty report, this destroys the ScrollRect's Image and MaskPlus, which Unity
        /// removes at the end of the frame. Attachment index 2 holds a map coordinate string and
        /// index 3 the send time as a numeric string.
        /// </summary>
        private void InitCollectReport()
        {
            m_CollectReport.gameObject.SetActive(true);
            m_ScrollRect.enabled = false;
            Destroy(m_ScrollRect.gameObject.GetComponent<UnityEngine.UI.Image>());
            Destroy(m_ScrollRect.gameObject.GetComponent<MaskPlus>());
            m_ScrollRect.content = m_CollectReport.transform as RectTransform;
            m_SendTime = m_CollectReport.Find("upPanel/SendTime").GetComponent<Text>();

            ErlArray attchment = CurrentMailData.Attachment as ErlArray;
            Vector2 uv = MapUtils.StrToUV(attchment.Value[2].GetValueString());

            m_SendTime.text = TimeUtils.GetTimeDescExtra(StringUtils.Str2Long(attchment.Value[3].GetValueString()));

            m_BattleReportData = new BattleReportData();
            m_BattleReportData.InitBattleData(CurrentMailData);
            InitDetailTheme(m_CollectReport.Find("upPanel/ThemeRoot"));

            // Awards come from the BattleReportData rather than the attachment and feed a list
            // that builds rows through RefreshAwardItem, given only the count.
            m_AwardList = PlayerModel.Inst.ParseAward(m_BattleReportData.Award, 1);
            var collectScrollList = m_CollectReport.Find("dwonPanel/content/Scroll View").GetComponent<MyScrollList>();
            collectScrollList.StartUpdataDragInfo(m_AwardList.Count, RefreshAwardItem);
        }

        /// <summary>
        /// Holds only the most recently refreshed award row.
        /// </summary>
        private SociatyCityAward m_TempAwardItem;
        private List<AwardData> m_AwardList;
        /// <summary>
        /// Called by MyScrollList with a row transform and a data index, which must be below
        /// m_AwardList.Count; it reuses the row's SociatyCityAward component.
        /// </summary>
        private void RefreshAwardItem(Transform tran, int index)
        {
            m_TempAwardItem = tran.GetComponent<SociatyCityAward>();
            m_TempAwardItem.Init(m_AwardList[index].GetItemData.baseData.alphaIcon, m_AwardList[index].num, true);
        }

        /// <summary>
        /// Sets height and background from the wall count first. If the first defender's watch
        /// tower level is higher than the attacker's, it shows the BattleReportView_43 suffix and
        /// returns without listing walls.
        /// </summary>
        private void InitCityWall(Transform root, List<BattleReportData.CityWall> cityWalls)
        {
            var layout = root.GetComponent<LayoutElement>();
            layout.minHeight = cityWalls.Count > 0 ? 100 : 38;
            var bg = root.Find("bg");
            bg.gameObject.SetActive(cityWalls.Count > 0);
            var tittle = root.Find("Title").GetComponent<AorText>();

            if (m_BattleReportData.DefenderBaseInfoList.Count > 0 && m_BattleReportData.AttackerBaseInfo.WatchTowerLv < m_BattleReportData.DefenderBaseInfoList[0].WatchTowerLv)
            {
                tittle.text = Lang.get("BattleReportView_tips5") + Lang.get("BattleReportView_43");
                return;
            }
            tittle.text = Lang.get("BattleReportView_tips5") + (cityWalls.Count > 0 ? "" : Lang.get("BattleReportView_42"));

            var CityWallItem_root = root.Find("CityDefenceItem");
            var itemRoot = root.Find("root");
            for (int i = 0; i < cityWalls.Count; i++)
            {
                var cityWall = m_BattleReportData.cityWalls[i];
                var go = UIUtils.AddChild(CityWallItem_root.gameObject, itemRoot);
                var icon = go.transform.Find("Icon").GetComponent<AorRawImage>();
                var text = go.transform.Find("Text").GetComponent<AorText>();

                // Icons are loaded by sid-based path; sid 3 loads
                // Texture/CityDefence/CityDefence_3.
                icon.LoadImage("Texture/CityDefence/CityDefence_" + cityWall.sid);
                text.text = cityWall.number.ToString();
            }
        }

        /// <summary>
        /// Fills one defence team block: 480 high with a team, 38 with only the title when
        /// mailTeamInfo is null. The same watch tower comparison as InitCityWall hides the team's
        /// power and formation.
        /// </summary>
        private void InitDefenceTeamItem(Transform root, BattleReportData.MailTeamInfo mailTeamInfo, string teamTittle)
        {

            var layout = root.GetComponent<LayoutElement>();
            layout.minHeight = mailTeamInfo == null ? 38 : 480;
            var back = root.Find("back");
            back.gameObject.SetActive(mailTeamInfo != null);
            var tittle = root.Find("Title").GetComponent<AorText>();
            var fighting = root.Find("fighting");
            var itemRoot = root.Find("FormationGrid");

            if (m_BattleReportData.DefenderBaseInfoList.Count > 0 && m_BattleReportData.AttackerBaseInfo.WatchTowerLv < m_BattleReportData.DefenderBaseInfoList[0].WatchTowerLv)
            {
                tittle.text = teamTittle + Lang.get("BattleReportView_43");

                fighting.gameObject.SetActive(false);

                itemRoot.gameObject.SetActive(false);

            }
            else
            {
                tittle.text = teamTittle + (mailTeamInfo != null ? "" : Lang.get("BattleReportView_42"));

                fighting.gameObject.SetActive(mailTeamInfo != null);

                itemRoot.gameObject.SetActive(mailTeamInfo != null);
                if (mailTeamInfo != null)
                {
                    var roleInfos = mailTeamInfo.RoleInfos;

                    for (int j = 0; j < roleInfos.Count; j++)
                    {
                        // Each hero goes into the grid cell named by its pos, so pos 2 lands under
                        // FormationGrid/2, and that cell gets the highlighted case background.
                        var row_index = roleInfos[j].pos;
                        BattleReportData.TeamRoleInfo info = roleInfos[j];

                        var grid_row = root.Find("FormationGrid/" + row_index);
                        var r_fighting = grid_row.GetComponent<AorImage>();
                        r_fighting.LoadImage("Atlas/MailView/RGBA/MailView_RGBA", "bg_case_hero_02");
                        var go = UIUtils.AddChild(mMailRoleItem.gameObject, grid_row);
                        go.transform.localPosition = Vector3.zero;

                        var roleRoot = go.transform.Find("RoleRoot");
                        var lv = go.transform.Find("Image/lv").GetComponent<AorText>();
                        lv.text = Lang.get("Common_Level_4", info.Level);
                        var _fght = go.transform.Find("Fight").GetComponent<AorText>();
                        _fght.text = info.fight.ToString();

                        // The hero icon is created asynchronously. info is declared inside the
                        // loop, so each callback and click handler keeps its own hero. A click
                        // requests that hero's data and opens the preview window.
                        ResourceTool.CreatObj("CommRes/Common/Items/RoleItemBase", (item) =>
                        {
                            item.transform.SetParent(roleRoot, false);
                            var roleItem = item.GetComponent<RoleItem>();
                            var roleData = new RoleData(info.sid, info.stage, info.star, "", info.Level, info.fight);

                            roleItem.SetData(roleData);
                            roleItem.SetClick((o) =>
                            {
                                CommonModel.Inst.SendHeroInfoData(info.sid.ToString(), (role) =>
                                {
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonHeroPreView, ELoadType.Sync, role);
                                });
                            });
                        });
                    }

                    // The dragon occupies the cell named by FormationData.formationHeroMaxCount,
                    // after the hero cells. It is drawn only when mDragonSID is positive.
                    var row_drag = root.Find("FormationGrid/" + FormationData.formationHeroMaxCount);

                    if (mailTeamInfo.mDragonSID > 0)
                    {
                        var r_fighting = row_drag.GetComponent<AorImage>();
                        r_fighting.LoadImage("Atlas/MailView/RGBA/MailView_RGBA", "bg_case_hero_02");
                        var go = UIUtils.AddChild(mMailDragonItem.gameObject, row_drag);
                        go.transform.localPosition = Vector3.zero;

                        var roleRoot = go.transform.Find("RoleRoot");
                        var lv = go.transform.Find("Image/lv").GetComponent<AorText>();
                        lv.text = Lang.get("Common_Level_4", mailTeamInfo.mDragonLv);
                        var _fght = go.transform.Find("Fight").GetComponent<AorText>();

                        // The config is looked up now and read inside the async callback for the
                        // dragon's icon.
                        var config = ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(mailTeamInfo.mDragonSID);
                        _fght.text = mailTeamInfo.mDragonFight.ToString();

                        ResourceTool.CreatObj("CommRes/Common/Items/RoleItemBase", (item) =>
                        {
                            item.transform.SetParent(roleRoot, false);
                            var roleItem = item.GetComponent<RoleItem>();
                            roleItem.SetData(mailTeamInfo.mDragonStar, config.icon);
                            roleItem.SetClick((o) =>
                            {
                                CommonModel.Inst.SendDragonInfoData(mailTeamInfo.mDragonSID.ToString(), (dragon) =>
                                {
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonInfoShowWindow, ELoadType.Sync, dragon);
                                });
                            });
                        });
                    }

                    var fight = root.Find("fighting/Text").GetComponent<AorText>();
                    fight.text = mailTeamInfo.fight.ToString();
                }
            }
        }

        /// <summary>
        /// Builds the BattleReportData before InitDetailTheme, which formats the theme from it. The
        /// ScrollRect stays enabled here, unlike the empty and collect reports.
        /// </summary>
        private void InitInvestigationReport()
        {
            m_InvestigationReport.gameObject.SetActive(true);

            m_ScrollRect.content = m_InvestigationReport.transform as RectTransform;

            m_BattleReportData = new BattleReportData();
            m_BattleReportData.InitBattleData(CurrentMailData);

            m_SendTime = m_InvestigationReport.Find("bg/SendTime").GetComponent<Text>();
            InitDetailTheme(m_InvestigationReport.Find("bg/ThemeRoot"));

            ErlArray attachment = CurrentMailData.Attachment as ErlArray;
            // Attachment index 3 holds the award array. When it is present the award section is
            // shown and the report's Award is then cleared.
            var awardArray = attachment.Value[3] as ErlArray;
            if (awardArray != null)
            {
                InitAwardInfo(m_InvestigationReport.Find("AwardScroll"), awardArray, m_InvestigationReport.transform);
                m_BattleReportData.Award = null;
            }

            var cityWall = m_InvestigationReport.Find("cityWall");
            var GarrisonTeam = m_InvestigationReport.Find("GarrisonTeam");
            var DefenceTeam = m_InvestigationReport.Find("DefenceTeam");

            // The city wall, garrison team and defence team sections are filled in that order,
            // each with its own localized title.
            InitCityWall(cityWall, m_BattleReportData.cityWalls);
            InitDefenceTeamItem(GarrisonTeam, m_BattleReportData.garrisonTeam, Lang.get("MailData_190"));
            InitDefenceTeamItem(DefenceTeam, m_BattleReportData.defenseTeam, Lang.get("MailData_191"));

            m_SendTime.text = TimeUtils.GetTimeDescExtra(m_BattleReportData.SendTime);
        }

        /// <summary>
        /// Patrol report: buttons are bound, then statistics and review are hidden, leaving share
        /// visible. Awards and the theme follow, then the event list, whose manual layout grows the
        /// panel.
        /// </summary>
        private void InitLookForReport()
        {
            m_ScrollRect.content = m_LookForReport.transform as RectTransform;
            var root = m_LookForReport.Find("root");

            m_BattleReportData = new BattleReportData();
            m_BattleReportData.InitBattleData(CurrentMailData);

            m_BtnStatistics = m_LookForReport.Find("upPanel/BtnGrid/BtnStatistics").GetComponent<AorButton>();
            m_BtnShare = m_LookForReport.Find("upPanel/BtnGrid/BtnShare").GetComponent<AorButton>();
            m_BtnReview = m_LookForReport.Find("upPanel/BtnGrid/BtnReview").GetComponent<AorButton>();
            InitBtn();
            m_BtnStatistics.gameObject.SetActive(false);
            m_BtnReview.gameObject.SetActive(false);
            if (null != m_BtnRevenge)
            {
                m_BtnRevenge.gameObject.SetActive(m_showRevengeBtn);
            }

            m_LookForReport.gameObject.SetActive(true);

            m_SendTime = m_LookForReport.Find("SendTime").GetComponent<Text>();
            var awardArray = m_BattleReportData.Award;
            var AwardScroll = m_LookForReport.Find("AwardScroll");
            if (awardArray != null)
            {
                InitAwardInfo(AwardScroll, awardArray, m_LookForReport.transform);
                m_BattleReportData.Award = null;
            }

            m_SendTime.text = TimeUtils.GetTimeDescExtra(m_BattleReportData.SendTime);
            InitDetailTheme(m_LookForReport.Find("ThemeRoot"));

            var lookForDetail = AwardScroll.Find("LookForDetail");
            var title = lookForDetail.Find("title").GetComponent<AorText>();
            var Grid = lookForDetail.Find("Grid") as RectTransform;
            var item = Grid.Find("LookForDetailItem").gameObject;
            var pos_y = 0f;
            var array = m_BattleReportData.LookForDetailArray;
            // Patrol events are parsed from the report's LookForDetailArray by MapNet; an empty
            // list adds a white suffix to the title.
            List<MapPatrolEventData> list = GameNetBase.getNet<MapNet>().ParseMapXunFangEventDataList(array);
            title.text = Lang.get("BattleReportView_17") + (list.Count > 0 ? "" : ColorTools.HandlerTextAddColor(Color.white, Lang.get("BattleReportView_42")));
            // Items are stacked by hand. Each sits at minus the running height, which grows by the
            // item height plus 2. Heights 30 and 50 give positions 0 and -32 and a grid height of
            // 84.
            for (int i = 0; i < list.Count; i++)
            {
                var go = UIUtils.AddChild(item, Grid.transform);

                go.SetActive(true);
                var lookForItem = go.AddComponent<LookForDetailItem>();
                lookForItem.InitItem(list[i].desc);
                (go.transform as RectTransform).localPosition = new Vector3(0, -1 * pos_y);
                pos_y += lookForItem.SizeDeltaY + 2;
            }
            Grid.sizeDelta = new Vector2(Grid.sizeDelta.x, pos_y);
            var bg = lookForDetail.Find("BG") as RectTransform;
            // The background is 40 taller than a non-empty grid and zero when the grid is empty.
            // The panel then grows by 50 plus the grid height, after any shrinking InitAwardInfo
            // did for an empty prop area.
            bg.sizeDelta = new Vector2(bg.sizeDelta.x, (Grid.sizeDelta.y > 0) ? Grid.sizeDelta.y + 40 : Grid.sizeDelta.y);
            (m_LookForReport as RectTransform).sizeDelta += new Vector2(0f, 50f + Grid.sizeDelta.y);
        }

        /// <summary>
        /// Transport report built entirely from the attachment. Index 1 is a coordinate, index 2 a
        /// tuple of type, parameter and level, and indices 3 to 5 are troop counts.
        /// </summary>
        private void InitTransportSolderReport()
        {
            var sendTime = m_TransportSolderReport.Find("UpTitle/SendTime").GetComponent<Text>();
            var content1 = m_TransportSolderReport.Find("content/Content1").GetComponent<AorTextIncSprites>();
            var content2 = m_TransportSolderReport.Find("content/Content2").GetComponent<AorText>();
            var content3 = m_TransportSolderReport.Find("content/Content3").GetComponent<AorText>();

            m_TransportSolderReport.gameObject.SetActive(true);

            sendTime.text = TimeUtils.GetTimeDescExtra(CurrentMailData.StartTime);

            ErlArray attachment = CurrentMailData.Attachment as ErlArray;
            //主将id
            int leaderSid = StringUtils.Str2Int(attachment.Value[0].GetValueString());
            //目的地坐标点
            Vector2 uv = MapUtils.StrToUV(attachment.Value[1].GetValueString());
            //运送类型
            ErlArray tran_type = attachment.Value[2] as ErlArray;
            int transType = StringUtils.Str2Int(tran_type.Value[0].GetValueString());
            string transParam = tran_type.Value[1].GetValueString();
            int targetLv = StringUtils.Str2Int(tran_type.Value[2].GetValueString());
            //士兵数
            int soldierNum = StringUtils.ToInt(attachment.Value[3].GetValueString());
            //骑兵
            int cavalryNum = StringUtils.ToInt(attachment.Value[4].GetValueString());
            //弓兵
            int archerNum = StringUtils.ToInt(attachment.Value[5].GetValueString());

            // Coordinates are truncated to ints, so (123.6, 45.2) becomes "(123,45)" before
            // GameUtils.ToHerfCoordText converts it. Clicks on content1 links go to OnJumpClick.
            string pos_str = "(" + (int)uv.x + "," + (int)uv.y + ")";
            pos_str = GameUtils.ToHerfCoordText(pos_str);
            string type = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, transParam);
            content1.onHrefClick.AddListener(this.OnJumpClick);
            // transType selects the text keys. Types 3 and 5 read transParam as a town config id
            // and show its name; the others show transParam in green. Types 4 and 5 leave out the
            // soldier count, and type 1 uses TransportMail_2 for cavalry. Any other type leaves
            // the three texts unchanged.
            switch (transType)
            {
                case 1:
                    content1.text = Lang.get("MailData_195", type, targetLv, pos_str, soldierNum);
                    content2.text = Lang.get("TransportMail_2", cavalryNum);
                    content3.text = Lang.get("TransportMail_3", archerNum);
                    break;
                case 2:
                    content1.text = Lang.get("MailData_196", type, targetLv, pos_str, soldierNum);
                    content2.text = Lang.get("TransportMail_1", cavalryNum);
                    content3.text = Lang.get("TransportMail_3", archerNum);
                    break;
                case 3:
                    MapAreaTownConfig town = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(StringUtils.Str2Long(transParam));
                    content1.text = Lang.get("MailData_197", town.name, targetLv, pos_str, soldierNum);
                    content2.text = Lang.get("TransportMail_1", cavalryNum);
                    content3.text = Lang.get("TransportMail_3", archerNum);
                    break;
                case 4:
                    content1.text = Lang.get("MailData_198", type, targetLv, pos_str);
                    content2.text = Lang.get("TransportMail_1", cavalryNum);
                    content3.text = Lang.get("TransportMail_3", archerNum);
                    break;
                case 5:
                    MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(StringUtils.Str2Long(transParam));
                    content1.text = Lang.get("MailData_201", config.name, targetLv, pos_str);
                    content2.text = Lang.get("TransportMail_1", cavalryNum);
                    content3.text = Lang.get("TransportMail_3", archerNum);
                    break;
            }
        }

        /// <summary>
        /// Binds handlers only to buttons that have been found; in this class only the patrol path
        /// assigns statistics, share and review.
        /// </summary>
        private void InitBtn()
        {
            if (null != m_BtnStatistics)
            {
                UIUtils.JustAddOneButtonEvent(m_BtnStatistics, () =>
                {
                    // The first click turns the battle data into per-role records, copies the
                    // dictionary values into an array and maps each record to a statistics row.
                    // Later clicks reuse the cached list along with the attacker and defender
                    // names.
                    if (m_BattleStatisticsDataList == null)
                    {
                        Dictionary<BattleRole, RoleBattleRecord> recordDic = GameUtils.GenerateBattleRecord(m_BattleReportData.BattleData);
                        m_BattleStatisticsDataList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();
                        int count = recordDic.Count;
                        RoleBattleRecord[] recordArr = new RoleBattleRecord[count];
                        recordDic.Values.CopyTo(recordArr, 0);
                        for (int i = 0; i < recordArr.Length; i++)
                        {
                            m_BattleStatisticsDataList.Add(new BattleReportStatisticsWindow.BattleStatisticsData(recordArr[i].role.Data.sid, recordArr[i].role.name, recordArr[i].attackDamage, recordArr[i].recoverNum, recordArr[i].affectedDamage, recordArr[i].injuredTroopNum, recordArr[i].lossTroopNum, recordArr[i].role.Camp, recordArr[i].role.Data.battleRoleType, recordArr[i].role.Data.level, recordArr[i].role.Data.starOrder, recordArr[i].role.Data.stage));
                        }
                    }
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportStatisticsWindow, ELoadType.Sync, m_BattleStatisticsDataList, m_BattleReportData.BattleData.AttackName, m_BattleReportData.BattleData.DefenceName);
                });
            }

            if (null != m_BtnReview)
            {
                UIUtils.JustAddOneButtonEvent(m_BtnReview, () =>
                {
                    // Buttons stay disabled while the replay scene loads. The mail list and this
                    // window are hidden, not closed, and SGGame's static replay fields must be set
                    // before loading starts. Once loading finishes, the buttons are re-enabled and
                    // the battle page opens.
                    AorButton.IsDisableAllBtn = true;
                    ShowWindowManager.Instance.HideWindow(Def.eWindowType.MailView);
                    ShowWindowManager.Instance.HideWindow(Def.eWindowType.BattleReportWindow);
                    FromBattleReportView = true;
                    SGGame._battleData = m_BattleReportData.BattleData;
                    SGGame.isBattleReport = true;
                    SGGame.ReportBattleRet = m_BattleReportData.Result;
                    SGGame.jumpType = NewSpaperType.Mail;
                    SGGame.jumpArgs = CurrentMailData.Uid;
                    AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(() =>
                    {
                        AorButton.IsDisableAllBtn = false;
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, ELoadType.Sync);
                    }, ELoadType.Sync, 0, eSceneType.BattleReport);
                });
            }

            if (null != m_BtnShare)
            {
                UIUtils.JustAddOneButtonEvent(m_BtnShare, () =>
                {
                    // Shares the whole mail to chat as a battle report.
                    CommonModel.Inst.ShareMsgToChat(ShareType.BattleReport, CurrentMailData);
                });
            }

            if (null != m_BtnRevenge)
            {
                UIUtils.JustAddOneButtonEvent(m_BtnRevenge, () =>
                {
                    // Revenge targets the attacker's map point, id and name from the report.
                    Vector2 uv = m_BattleReportData.AttackerBaseInfo.Point;
                    string playerId = m_BattleReportData.AttackerBaseInfo.Uid.ToString();
                    string name = m_BattleReportData.AttackerBaseInfo.Name;
                    CityExlieModel.Inst.MapRevenge(uv, name, playerId, CityExlieModel.CityExlieType.Role, null);
                });
            }
        }

        /// <summary>
        /// Formats the theme from the mail and the current m_BattleReportData, so callers set the
        /// report first. It adds a new link listener on each call; every path here calls it at most
        /// once.
        /// </summary>
        private void InitDetailTheme(Transform themeRoot)
        {
            themeRoot.gameObject.SetActive(true);
            string str = CurrentMailData.GetDetailThemeFormat(m_BattleReportData);
            AorTextIncSprites Theme = themeRoot.Find("Coord").GetComponent<AorTextIncSprites>();
            Theme.text = str;
            Theme.onHrefClick.AddListener(OnJumpClick);
        }

        #region 供新手引导使用

        /// <summary>
        /// m_BtnReview is assigned only by InitLookForReport, so this expects a patrol report whose
        /// OnStart has already run.
        /// </summary>
        public void SetBtnReviewCallBack(UnityEngine.Events.UnityAction callBack)
        {
            UIUtils.JustAddOneButtonEvent(m_BtnReview, callBack);
        }

        /// <summary>
        /// Like SetBtnReviewCallBack, this relies on m_BtnShare, which only the patrol path
        /// assigns.
        /// </summary>
        public void HideShareBtn()
        {
            m_BtnShare.gameObject.SetActive(false);
        }

        #endregion 供新手引导使用

        /// <summary>
        /// The single live window object, shared statically so other code can reach it through
        /// GetThis.
        /// </summary>
        private static GameObject _this = null;

        /// <summary>
        /// Returns null when no window is alive or while OnStart is still building the view.
        /// </summary>
        public static GameObject GetThis()
        {
            return _this;
        }
    }
}
