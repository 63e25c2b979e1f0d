/*
 * Shows one battle-report mail in a scroll view: a result banner, the time and description,
 * resource and loot item rows, the team report rows and the action buttons. Assigning Data stores
 * the mail, points BattleRData at its report and rebuilds everything through RefreshUI, so OnAwake
 * must have resolved the child references first. Most getters branch on mReportType: they read
 * GeneralReport for Once and multiReport for Multiy, and fall back to GeneralReport for any other
 * value. Row templates are loaded once per instance and cloned for each row, and the static View
 * lets TeamZiYuanItem rows reach the shared item template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using static BattleSystem.SLGBattle;
using BattleSystem;

using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    public class TeamReportWinOrFailContent : MonoSwitch
    {
        /// <summary>
        /// Holds the most recently awakened instance and is set to null whenever any instance is
        /// destroyed, so readers must expect null once the view is gone.
        /// </summary>
        private static TeamReportWinOrFailContent m_View;
        public static TeamReportWinOrFailContent View { get { return m_View; } }
        #region Define
        private AorRawImage m_WinBg;
        private AorImage m_WinIcon;
        private AorText m_Time;
        private AorTextIncSprites m_Describe;

        private GameObject m_BtnPanel;
        private AorButton m_ShareBtn;
        private AorButton m_StatisticalBtn;
        private AorButton m_PlaybackBtn;
        private AorButton m_BtnRevenge;

        private AorText m_ZiYuanLabel;
        private Transform m_ZiYuanPanel;
        private AorText m_ZhanLiPingLabel;
        private Transform m_ZhanLiPingPanel;
        private AorText m_ReportLabel;
        private Transform m_ReportPanel;
        private AorButton m_DetailBtn;
        private GameObject m_On;
        private GameObject m_Off;

        private Transform m_Content;
        /// <summary>
        /// 报告的滑动面板
        /// </summary>
        private ScrollRect m_ScrollRect;

        /// <summary>
        /// Templates that the Get...Prefabe methods fill on first request and keep for the view's
        /// lifetime; callers pass them to UIUtils.AddChild and use the returned object as the row.
        /// </summary>
        private GameObject m_ItemPrefabe;
        private GameObject m_RoleItemPrefabe;
        private GameObject m_HeroItemPrefabe;
        private GameObject m_ZiYuanItemPrefabe;
        private GameObject m_ZhanLiPingItemPrefabe;
        private GameObject m_ReportItemPrefabe;
        /// <summary>
        /// Read only by SetBtnShow to hide the share button, so it has to be set before Data is
        /// assigned to take effect.
        /// </summary>
        public  bool m_IsShare;
        /// <summary>
        /// Template for the title rows that the Multiy branch of RefreshReportItem clones, one
        /// before each report's block of rows.
        /// </summary>
        private GameObject m_TitleText;

        /// <summary>
        /// 当前的战斗报告
        /// </summary> 
        public TeamBattleReport mCurrentTeamReport
        {
            // For Multiy this is the entry keyed 1 in multiReport.mDataDic, so the coordinates in
            // DescText and the fallback branches of ShowTeamGroupInfo come from that single
            // report.
            get
            {
                switch (mReportType)
                {
                    case TeamReportType.Once:
                        return(BattleRData.GeneralReport);
                    case TeamReportType.Multiy:
                        return (BattleRData.multiReport.mDataDic[1]);
                }
                return (BattleRData.GeneralReport);
            }
        }
        private bool IsOneBattle
        {
            // Multiy always counts as not being one battle, which keeps the statistics button
            // hidden for multi-battle reports.
            get
            {
                switch (mReportType)
                {
                    case TeamReportType.Once:
                        return(BattleRData.GeneralReport.IsOneBattle);
                    case TeamReportType.Multiy:
                        return false;
                }
                return (BattleRData.GeneralReport.IsOneBattle);
            }
        }
        /// <summary>
        /// The source list is picked on every access from mReportType, so RefreshZhanLiPing and its
        /// row callbacks always read the report type that is current when they run.
        /// </summary>
        public List<ItemData> Zhanliping  //战利品
        {
            get
            {
                switch (mReportType)
                {
                    case TeamReportType.Once:
                        return(BattleRData.GeneralReport.Zhanliping);
                    case TeamReportType.Multiy:
                        return (BattleRData.multiReport.Zhanliping);
                }
                return (BattleRData.GeneralReport.Zhanliping);
            }
        }

        /// <summary>
        /// Same per-access selection as Zhanliping, read by RefreshZiYuan and by each resource row
        /// callback.
        /// </summary>
        public List<ItemData> ZiYuna //资源
        {
            get
            {
                switch (mReportType)
                {
                    case TeamReportType.Once:
                        return(BattleRData.GeneralReport.ZiYuna);
                    case TeamReportType.Multiy:
                        return (BattleRData.multiReport.ZiYuna);
                }
                return (BattleRData.GeneralReport.ZiYuna);

            }
        }
        /// <summary>
        /// 展示的标题的List.
        /// </summary>
        public List<TeamGroupInfo> ShowTeamGroupInfo
        {
            // Detail mode lists every team group, and for Multiy that means the groups of all
            // reports together; summary mode lists only what GetMyInfo returns. RefreshReportItem
            // builds rows from this list, while PlayBackEvent and StatisticsBtnEvent act only on
            // its first entry.
            get
            {
                if (m_IsDetail)
                {
                    switch (mReportType)
                    {
                        case TeamReportType.Once:
                            return mCurrentTeamReport.TeamGroupInfoList;
                        case TeamReportType.Multiy:
                            return BattleRData.multiReport.GetAllTeamGroupInfo();
                    }
                    return mCurrentTeamReport.TeamGroupInfoList;
                }
                else
                {
                    switch (mReportType)
                    {
                        case TeamReportType.Once:
                            return (BattleRData.GeneralReport.GetMyInfo());
                        case TeamReportType.Multiy:
                            return (BattleRData.multiReport.GetMyInfo());
                    }
                    // A report type other than Once or Multiy in summary mode falls back to the
                    // full group list of mCurrentTeamReport.
                    return mCurrentTeamReport.TeamGroupInfoList;
                }
            }
        }
        public string DescText
        {
            get
            {
                // p.x and p.y become the third and fourth format arguments of the default
                // description built in GetDescStr.
                var p = MapUtils.StrToUV(mCurrentTeamReport.EnemyPoint);
                switch (mReportType)
                {
                    case TeamReportType.Once:
                        return GetDescStr();
                    case TeamReportType.Multiy:
                        return BattleRData.multiReport.GetDescStr();
                }
                // Reached only for report types other than Once and Multiy, and it uses the same
                // formatter that RefreshUI applies to the description text.
                return m_Data.GetDetailThemeFormat(BattleRData);

                    string GetDescStr()
                {
                    string itemStr = string.Empty;
                    // AttackBuildingValue and Tower battles reuse the mail title. Every other type
                    // formats a localized line from the enemy name, the enemy level and the map
                    // coordinates, using Team_44 when isMass is set and Team_71 otherwise.
                    switch (m_Data.m_battleType)
                    {
                        case GameBattleType.AttackBuildingValue:
                        case GameBattleType.Tower:
                            //资源战
                            itemStr = Data.GetMailTitle(true);
                            break;
                        default:
                            itemStr = Lang.get(isMass ? "Team_44" : "Team_71", new object[] { BattleRData.GeneralReport.GetName(), BattleRData.GeneralReport.GetEnemyLv(), p.x, p.y });
                            break;
                    }
                    return itemStr;
                }
            }
        }
        //是否需要详情界面展示
        private bool m_IsDetail;
        public bool IsDetail
        {
            get
            {
                return m_IsDetail;
            }
            // Assigning IsDetail rebuilds the report rows at once. RefreshUI writes m_IsDetail
            // directly, which skips that rebuild, and it rebuilds the rows itself later in the
            // same call.
            set
            {
                m_IsDetail = value;
                RefreshReportItem();
            }
        }

        /// <summary>
        /// Only DescText reads this flag, so changing it has no visible effect until DescText is
        /// read again.
        /// </summary>
        public bool isMass;
        /// <summary>
        /// Selects which report the getters above read. It must be set before Data, because
        /// RefreshUI reads it through those getters.
        /// </summary>
        public TeamReportType mReportType;

        /// <summary>
        /// Filled on the first statistics click and reused by every later click on this instance.
        /// </summary>
        private List<BattleReportStatisticsWindow.BattleStatisticsData> m_BattleStatisticsDataList;
        private MailData m_Data;
        public MailData Data
        {
            get
            {
                return m_Data;
            }
            // This is the entry point: it stores the mail, points BattleRData at the mail's report
            // and rebuilds the whole view in one call.
            set
            {
                m_Data = value;
                BattleRData = m_Data.m_BattleReportData;
                RefreshUI();
            }
        }

        private bool isInit;
        private BattleReportData m_BattleReportData;
        /// <summary>
        /// 战报数据
        /// </summary>
        public BattleReportData BattleRData
        {
            get
            {
                return m_BattleReportData;
            }
            set
            {
                m_BattleReportData = value;
            }
        }
        #endregion

        #region System
        private Transform mTran;
        #endregion
        #region mono

        /// <summary>
        /// Every child is resolved by a fixed hierarchy path, so renaming or moving a node in the
        /// prefab makes Find return null and the chained GetComponent call throw. Button listeners
        /// are added once here rather than on each refresh.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_View = this;
            mTran = transform;
            m_WinBg = mTran.Find("Viewport/content/winOrFail/Panel/tag").GetComponent<AorRawImage>();
            m_Time = mTran.Find("Viewport/content/winOrFail/timeAndDescribe/time").GetComponent<AorText>();
            m_Describe = mTran.Find("Viewport/content/winOrFail/timeAndDescribe/describe").GetComponent<AorTextIncSprites>();

            m_BtnPanel = mTran.Find("Viewport/content/winOrFail/timeAndDescribe/btnPanel").gameObject;
            m_ShareBtn = mTran.Find("Viewport/content/winOrFail/timeAndDescribe/btnPanel/ShareBtn").GetComponent<AorButton>();
            m_StatisticalBtn = mTran.Find("Viewport/content/winOrFail/timeAndDescribe/btnPanel/statisticalBtn").GetComponent<AorButton>();
            m_PlaybackBtn = mTran.Find("Viewport/content/winOrFail/timeAndDescribe/btnPanel/playbackBtn").GetComponent<AorButton>();
            m_BtnRevenge = mTran.Find("Viewport/content/winOrFail/timeAndDescribe/btnPanel/RevengeBtn").GetComponent<AorButton>();

            m_ZiYuanLabel = mTran.Find("Viewport/content/ZiyuanPanel/describe/value").GetComponent<AorText>();
            m_ZiYuanPanel = mTran.Find("Viewport/content/ZiyuanPanel/Panel");
            m_ZhanLiPingLabel = mTran.Find("Viewport/content/zhanlipingpanel/describe/value").GetComponent<AorText>();
            m_ZhanLiPingPanel = mTran.Find("Viewport/content/zhanlipingpanel/Panel");
            m_ReportLabel = mTran.Find("Viewport/content/reportContent/describe/value").GetComponent<AorText>();
            m_ReportPanel = mTran.Find("Viewport/content/reportContent/ItemContent");
            m_TitleText = mTran.Find("Viewport/content/Title").gameObject;
            m_DetailBtn = mTran.Find("Viewport/content/reportContent/describe/toggle_Music").GetComponent<AorButton>();
            m_On = m_DetailBtn.transform.Find("on").gameObject;
            m_Off = m_DetailBtn.transform.Find("off").gameObject;
            m_Content = mTran.Find("Viewport/content");
            // The ScrollRect is taken from this same object, not from a child.
            m_ScrollRect = GetComponent<ScrollRect>();

            m_DetailBtn.onClick.AddListener(DetailClickEvent);
            m_ShareBtn.onClick.AddListener(ShareBtnEvent);
            m_PlaybackBtn.onClick.AddListener(PlayBackEvent);
            m_StatisticalBtn.onClick.AddListener(StatisticsBtnEvent);
            m_BtnRevenge.onClick.AddListener(OnRevengeEvent);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_View = null;
        }

        private List<AorText> mTitleList = new List<AorText>();

        private void RefreshUI()
        {
            // Result 0 loads the ban_shengli texture and any other value loads ban_shibai.
            m_WinBg.LoadImage("Texture/Mail/" + (m_Data.Result == 0 ? "ban_shengli" : "ban_shibai"));
            m_Time.text = TimeUtils.GetTimeDescExtra(m_Data.StartTime);
            if (!isInit)
            {
                isInit = true;
            }
            // The detail toggle is shown only for IsJiJie reports. Any other report is switched
            // into detail mode, so its report rows list every team group.
            m_DetailBtn.gameObject.SetActive(m_Data.m_BattleReportData.IsJiJie);
            if(!m_Data.m_BattleReportData.IsJiJie)
            {
                m_IsDetail = true;
            }
            m_Describe.text = m_Data.GetDetailThemeFormat(m_Data.m_BattleReportData);
            m_Describe.onHrefClick.AddListener(OnJumpClick);
            m_Describe.alignment = TextAnchor.LowerLeft;
            RefreshZiYuan();
            RefreshZhanLiPing();
            // Rows are rebuilt only after the detail mode has been settled above, because
            // ShowTeamGroupInfo reads m_IsDetail.
            RefreshReportItem();
            SetBtnShow();
        }
        /// <summary>
        /// Statistics needs a single battle that is not IsJiJie. Revenge needs the local player to
        /// be the recorded defender in a PlayerDefense or ResourcePlayerDefense battle. Playback is
        /// hidden in every case.
        /// </summary>
        private void SetBtnShow()
        {
            m_ShareBtn.gameObject.SetActive(!m_IsShare);
            m_StatisticalBtn.gameObject.SetActive(IsOneBattle && !m_BattleReportData.IsJiJie);
            m_PlaybackBtn.gameObject.SetActive(false); //回放暂时关闭
            m_BtnRevenge.gameObject.SetActive(m_BattleReportData.DefenserInfo != null
                && !string.IsNullOrEmpty(m_BattleReportData.DefenserInfo.PlayerUID)
                && m_BattleReportData.DefenserInfo.PlayerUID.Equals(PlayerModel.Inst.Uid)
                && (GameBattleType.PlayerDefense == m_BattleReportData.BattleType || GameBattleType.ResourcePlayerDefense == m_BattleReportData.BattleType));
        }
        /// <summary>
        /// The link string is passed unchanged to the chat link handler, and then the mail window
        /// is closed.
        /// </summary>
        private void OnJumpClick(string link)
        {
            ChatModel.Instance.OnClickSpecFuntion(link);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MailView);
        }
        /// <summary>
        /// Old rows are cleared first so that repeated refreshes don't stack items. With a null or
        /// empty list, BattleReportView_14 is appended to the label and the panel is hidden.
        /// </summary>
        private void RefreshZiYuan() //产出
        {
            UIUtils.ClearChildren(m_ZiYuanPanel);
            if (ZiYuna != null && ZiYuna.Count > 0)
            {
                m_ZiYuanPanel.gameObject.SetActive(true);
                m_ZiYuanLabel.text = Lang.get("BattleReportView_13");
                for (int i = 0; i < ZiYuna.Count; i++)
                {
                    // The lambda captures a per-iteration copy of i, so the callback may run after
                    // the loop has finished and still read the right entry.
                    int index = i;
                    GetZiYuanItemPrefabe(obj =>
                    {
                        // The clone is parented with worldPositionStays false, so it keeps its
                        // local position, rotation and scale under the panel's layout.
                        obj = UIUtils.AddChild(obj);
                        obj.transform.SetParent(m_ZiYuanPanel, false);
                        obj.SetActive(true);
                        TeamZiYuanItem item = obj.GetComponent<TeamZiYuanItem>();
                        // ZiYuna is evaluated again when the callback runs, so it reflects
                        // mReportType and BattleRData as they are at that moment.
                        item.Item = ZiYuna[index];
                    });
                }
            }
            else
            {
                m_ZiYuanLabel.text = Lang.get("BattleReportView_13") + Lang.get("BattleReportView_14");
                m_ZiYuanPanel.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 战利品
        /// </summary>
        private void RefreshZhanLiPing()
        {
            // Same flow as RefreshZiYuan, but for loot with the BattleReportView_15 label. Both
            // kinds of row use TeamZiYuanItem, and its serialized type decides how the icon is
            // drawn.
            UIUtils.ClearChildren(m_ZhanLiPingPanel);
            if (Zhanliping != null && Zhanliping.Count > 0)
            {
                m_ZhanLiPingPanel.gameObject.SetActive(true);
                m_ZhanLiPingLabel.text = Lang.get("BattleReportView_15");
                for (int i = 0; i < Zhanliping.Count; i++)
                {
                    // Same captured-index rule as the resource loop. The per-iteration copy keeps
                    // Zhanliping[index] in range.
                    int index = i;
                    GetZhanLiPingItemPrefabe(obj =>
                    {
                        obj = UIUtils.AddChild(obj);
                        obj.transform.SetParent(m_ZhanLiPingPanel, false);
                        obj.SetActive(true);
                        TeamZiYuanItem item = obj.GetComponent<TeamZiYuanItem>();
                        item.Item = Zhanliping[index];
                    });
                }
            }
            else
            {
                m_ZhanLiPingLabel.text = Lang.get("BattleReportView_15") + Lang.get("BattleReportView_14");
                m_ZhanLiPingPanel.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Rebuilds the report rows from ShowTeamGroupInfo and syncs the on/off toggle images with
        /// IsDetail. Once lists the rows plainly, while Multiy puts a title row before the first
        /// row of each report.
        /// </summary>
        private void RefreshReportItem()
        {
            var p = ShowTeamGroupInfo;
            switch (mReportType)
            {
                case TeamReportType.Once:
                    {

                        UIUtils.ClearChildren(m_ReportPanel);
                        if (p != null && p.Count > 0)
                        {
                            m_ReportLabel.text = Lang.get("BattleReport");
                            m_ReportPanel.gameObject.SetActive(true);
                            for (int i = 0; i < p.Count; i++)
                            {
                                int index = i;
                                GetReportItemPrefabe(obj =>
                                {
                                    obj = UIUtils.AddChild(obj);
                                    obj.transform.SetParent(m_ReportPanel, false);
                                    obj.SetActive(true);
                                    TeamReportItem OnceItem = obj.GetComponent<TeamReportItem>();
                                    // p is captured by the callback, so every row is initialized
                                    // from the list that was read at the start of this call.
                                    OnceItem.Init(m_Data, p[index]);
                                });
                            }
                        }
                        else
                        {
                            m_ReportLabel.text = Lang.get("BattleReport") + Lang.get("BattleReportView_14");
                            m_ReportPanel.gameObject.SetActive(false);
                        }
                        // The toggle images are updated even when no rows are shown, so they
                        // always match the current mode.
                        m_On.SetActive(IsDetail);
                        m_Off.SetActive(!IsDetail);
                        break;
                    }
                case TeamReportType.Multiy:
                    {

                        // reportRowCounts[k] is how many rows belong to report k, and it is counted under
                        // the same detail filter as p. For example, reportRowCounts = {2, 3} puts titles
                        // before rows 0 and 2. teamReports and reportRowCounts must line up by index.
                        List<int> reportRowCounts = BattleRData.multiReport.GetAllTeamTitleIndex(!m_IsDetail);
                        List<TeamBattleReport> teamReports = BattleRData.multiReport.GetAllTeamBattleReport();
                        UIUtils.ClearChildren(m_ReportPanel);
                        if (p != null && p.Count > 0)
                        {
                            m_ReportLabel.text = Lang.get("BattleReport");
                            m_ReportPanel.gameObject.SetActive(true);
                            // CurrentAddTitleNum is the row index where the next title goes, and
                            // CurrentAddReprotNum is the next report to title. With
                            // reportRowCounts = {2, 3} over five rows: at i = 0 the == 0 clause
                            // adds report 0's title and moves the mark to 2; at i = 2 report 1's
                            // title is added and the mark moves to 5, so rows 2 to 4 follow that
                            // title.
                            int CurrentAddTitleNum = 0;
                            int CurrentAddReprotNum = 0;
                            for (int i = 0; i < p.Count; i++)
                            {
                                //增加标题
                                if ((i == CurrentAddTitleNum && CurrentAddReprotNum < teamReports.Count) || CurrentAddTitleNum == 0)
                                {
                                    //增加第一行title
                                    GameObject titleObj = UIUtils.AddChild(m_TitleText);
                                    // Titles are cloned from m_TitleText immediately, while the
                                    // rows themselves are added inside the GetReportItemPrefabe
                                    // callback.
                                    titleObj.transform.SetParent(m_ReportPanel, false);
                                    titleObj.SetActive(true);
                                    AorText titleText = titleObj.GetComponent<AorText>();
                                    titleText.text = teamReports[CurrentAddReprotNum].m_Title;

                                    CurrentAddTitleNum += reportRowCounts[CurrentAddReprotNum];
                                    CurrentAddReprotNum++;
                                }

                                //待增加的战报hang
                                int index = i;
                                GetReportItemPrefabe(obj =>
                                {
                                    obj = UIUtils.AddChild(obj);
                                    obj.transform.SetParent(m_ReportPanel, false);
                                    obj.SetActive(true);
                                    TeamReportItem MultiyItem = obj.GetComponent<TeamReportItem>();
                                    MultiyItem.Init(m_Data, p[index]);
                                });
                            }
                        }
                        else
                        {
                            m_ReportLabel.text = Lang.get("BattleReport") + Lang.get("BattleReportView_14");
                            m_ReportPanel.gameObject.SetActive(false);
                        }
                        m_On.SetActive(IsDetail);
                        m_Off.SetActive(!IsDetail);
                        break;
                    }
            }

        }
        /// <summary>
        /// Loads the row template on first use and caches it, so later calls invoke the callback
        /// right away with the cached object. If the load yields null the callback is never called,
        /// and if the view has been destroyed by then, the loaded object is destroyed instead of
        /// cached.
        /// </summary>
        public void GetReportItemPrefabe(CallBack<GameObject> callBack)
        {
            if (m_ReportItemPrefabe == null)
            {
                string path = "TSUprefabs/ReadMailForTeamReportWindow/ReportItem";
                AorLoadObj(path, obj =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // Unity's overloaded == treats a destroyed component as null, and this check
                    // relies on that to detect a view that closed during loading.
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    m_ReportItemPrefabe = obj as GameObject;
                    callBack?.Invoke(m_ReportItemPrefabe);
                });
            }
            else
            {
                callBack?.Invoke(m_ReportItemPrefabe);
            }
        }
        /// <summary>
        /// Same caching and destroyed-view handling as GetReportItemPrefabe, applied to the
        /// resource row template.
        /// </summary>
        public void GetZiYuanItemPrefabe(CallBack<GameObject> callBack)
        {
            if (m_ZiYuanItemPrefabe == null)
            {
                string path = "TSUprefabs/ReadMailForTeamReportWindow/ziyuanItem";
                AorLoadObj(path, obj =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    m_ZiYuanItemPrefabe = obj as GameObject;
                    callBack?.Invoke(m_ZiYuanItemPrefabe);
                });
            }
            else
            {
                callBack?.Invoke(m_ZiYuanItemPrefabe);
            }
        }
        /// <summary>
        /// Same caching pattern, applied to the loot row template.
        /// </summary>
        public void GetZhanLiPingItemPrefabe(CallBack<GameObject> callBack)
        {
            if (m_ZhanLiPingItemPrefabe == null)
            {
                string path = "TSUprefabs/ReadMailForTeamReportWindow/zhanliItem";
                AorLoadObj(path, obj =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    m_ZhanLiPingItemPrefabe = obj as GameObject;
                    callBack?.Invoke(m_ZhanLiPingItemPrefabe);
                });
            }
            else
            {
                callBack?.Invoke(m_ZhanLiPingItemPrefabe);
            }
        }
        /// <summary>
        /// Template for the shared item icon. Besides this view's own callers, each non-ZiYuan
        /// TeamZiYuanItem row requests it through View.
        /// </summary>
        public void GetItemPrefabe(CallBack<GameObject> callBack)
        {
            if (m_ItemPrefabe == null)
            {
                string path = "CommRes/Common/Items/ItemPref";
                AorLoadObj(path, obj =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    m_ItemPrefabe = obj as GameObject;
                    callBack?.Invoke(m_ItemPrefabe);
                });
            }
            else
            {
                callBack?.Invoke(m_ItemPrefabe);
            }
        }
        /// <summary>
        /// Same caching pattern, with the null result and the destroyed view handled in one
        /// combined check.
        /// </summary>
        public void GetRoleItemPrefabe(CallBack<GameObject> callBack)
        {
            if (m_RoleItemPrefabe == null)
            {
                string path = "CommRes/Common/Items/RoleItemBase";
                AorLoadObj(path, obj =>
                {
                    //做一个判断吧，界面已经不存在的话直接返回了
                    if (this == null || obj == null)
                    {
                        if (obj != null) GameObject.Destroy(obj);
                        return;
                    }
                    m_RoleItemPrefabe = obj as GameObject;
                    callBack?.Invoke(m_RoleItemPrefabe);
                });
            }
            else
            {
                callBack?.Invoke(m_RoleItemPrefabe);
            }
        }
        /// <summary>
        /// Same caching and destroyed-view handling as the other row template getters.
        /// </summary>
        public void GetHeroItemPrefabe(CallBack<GameObject> callBack)
        {
            if (m_HeroItemPrefabe == null)
            {
                string path = "TSUprefabs/ReadMailForTeamReportWindow/heroItem";
                AorLoadObj(path, obj =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    m_HeroItemPrefabe = obj as GameObject;
                    callBack?.Invoke(m_HeroItemPrefabe);
                });
            }
            else
            {
                callBack?.Invoke(m_HeroItemPrefabe);
            }
        }
        #region btn event
        /// <summary>
        /// The toggle goes through the IsDetail setter, so the report rows rebuild immediately.
        /// </summary>
        public void DetailClickEvent()
        {
            IsDetail = !IsDetail;
        }
        /// <summary>
        /// Acts only on the first group of the current list and passes null to Playback; SetBtnShow
        /// keeps this button hidden.
        /// </summary>
        public void PlayBackEvent()
        {
            List<TeamGroupInfo> list = ShowTeamGroupInfo;
            if (list != null && list.Count > 0)
            {
                list[0].Playback(null);
            }
        }
        /// <summary>
        /// The whole mail object is passed as the single payload argument.
        /// </summary>
        public void ShareBtnEvent()
        {
            CommonModel.Inst.ShareMsgToChat(ShareType.BattleReport, new object[] { Data });
        }
        /// <summary>
        /// Fetches battle data for the first group asynchronously. On the first call it turns each
        /// role's record into a BattleStatisticsData entry, then opens the statistics window with
        /// that list and the names of both sides.
        /// </summary>
        public void StatisticsBtnEvent()
        {
            List<TeamGroupInfo> list = ShowTeamGroupInfo;
            if (list != null && list.Count > 0)
            {
                list[0].GetBattleData((data) =>
                {
                    if (m_BattleStatisticsDataList == null)
                    {
                        Dictionary<BattleRole, RoleBattleRecord> dictionary = GameUtils.GenerateBattleRecord(data);
                        m_BattleStatisticsDataList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();
                        // The dictionary values are copied into an array first, so the list
                        // follows the dictionary's enumeration order.
                        int c = dictionary.Count;
                        RoleBattleRecord[] array = new RoleBattleRecord[c];
                        dictionary.Values.CopyTo(array, 0);
                        for (int i = 0; i < array.Length; i++)
                        {
                            m_BattleStatisticsDataList.Add(new BattleReportStatisticsWindow.BattleStatisticsData(
                                array[i].role.Data.sid, array[i].role.name, array[i].attackDamage,
                                array[i].recoverNum, array[i].affectedDamage, array[i].injuredTroopNum,
                                array[i].lossTroopNum, array[i].role.Camp, array[i].role.Data.battleRoleType,
                                array[i].role.Data.level, array[i].role.Data.starOrder, array[i].role.Data.stage));
                        }
                    }
                    // AttackName and DefenceName come from the fetched battle data, not from the
                    // mail.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportStatisticsWindow,ELoadType.Default,
                        new object[] { m_BattleStatisticsDataList, data.AttackName, data.DefenceName });
                });
            }
        }
        #endregion
        /// <summary>
        /// 滚动到某个位置
        /// </summary>
        public void ContentJump(Vector3 pos)
        {
            // pos is converted into the content's own space, so the result doesn't depend on how
            // far the content has already scrolled. A point at local y = -300 tweens the content's
            // local y to 300 over 0.2 s, which moves that point to parent-space y 0 when the
            // content is unscaled.
            pos = m_Content.InverseTransformPoint(pos);
            m_Content.DOLocalMoveY(-pos.y, 0.2f);
        }
        /// <summary>
        /// 复仇
        /// </summary>
        private void OnRevengeEvent()
        {
            // Does nothing unless attacker info with a player name is present. The attacker's
            // point is turned into a string and parsed back into map coordinates before the
            // revenge request is sent.
            if (m_BattleReportData.AttackerInfo == null || string.IsNullOrEmpty(m_BattleReportData.AttackerInfo.PlayerName)) return;
            var v = MapUtils.StrToUV(m_BattleReportData.AttackerInfo.Point.ToString());
            string playerUid = m_BattleReportData.AttackerInfo.PlayerUID;
            string playerName = m_BattleReportData.AttackerInfo.PlayerName;
            CityExlieModel.Inst.MapRevenge(v, playerName, playerUid, CityExlieModel.CityExlieType.Role, null);
        }
        #endregion
    }
}
