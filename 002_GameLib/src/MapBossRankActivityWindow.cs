/*
 * Shows the map boss ranking for one activity. OnStart reads the ActivityShortInfo from the
 * window's start arguments and requests that activity's detail from the network, with ShowPanel as
 * the callback. ShowPanel stores the detail in m_currentData, starts the one-second countdown, and
 * requests the rank list. InitRankData splits off the player's own entry and hands the rest to the
 * scroll list, which calls RefreshItem for each row it shows. CountDown and the button handlers
 * all read m_currentData, so they do nothing useful until ShowPanel has run.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using System;
using HonorFore.GUI.AorUI;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Time;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
  /// <summary>
  /// 地图Boss排行榜界面
  /// </summary>
  internal class MapBossRankActivityWindow : AorWindowBase
  {
    private AorButton m_btnClose;
    private Text m_Desc;
    private Text m_countDown;
    private AorImage m_State;
    private Transform m_panel;
    private AorRawImage m_InfoRootImage;
    private MyScrollList m_MyScrollList;
    private List<ActivityRankData> nowRankAwardList;
    private List<RankData> nowRankList;
    private ActivityDataSociatyMapBoss m_currentData;
    private Transform m_parent;
    private Transform m_Transform;
    private const int RankMaxCount = 100;  //主界面显示的排行榜的最大条数
    private const string ActivityStrId = "";  //个人排行活动ID
    private ActivityShortInfo m_ActivityShortInfo;

    #region 初始化

    public override void OnAwake()
    {
      base.OnAwake();
      // Every later lookup in this class, apart from the close button, is relative to this panel.
      m_Transform = transform.Find("Window#/Panel");
      m_InfoRootImage = m_Transform.Find("InfoRoot").GetComponent<AorRawImage>();
      m_Desc = m_Transform.Find("InfoRoot/Desc").GetComponent<Text>();
      m_countDown = m_Transform.Find("InfoRoot/Time/CountDown").GetComponent<Text>();
      m_State = m_Transform.Find("InfoRoot/State").GetComponent<AorImage>();

      m_panel = m_Transform.Find("panel");
      m_MyScrollList = m_panel.Find("ScrollList").GetComponent<MyScrollList>();
    }

    protected override void OnStart()
    {
      base.OnStart();
      // The first start argument is expected to be the ActivityShortInfo. Everything that follows
      // is keyed off its scriptName and sid.
      m_ActivityShortInfo = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBossRankActivityWindow, null)[0] as ActivityShortInfo;
      // ShowPanel runs only after this request returns, so m_currentData stays null until then.
      ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_ActivityShortInfo.scriptName, ShowPanel);
      m_btnClose = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
      UIUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
    }
    #endregion

    #region 倒计时

    /// <summary>
    /// 倒计时
    /// </summary>
    private void CountDown()
    {
      // The timer can fire after the window is destroyed. Unity's overloaded == makes this test
      // true for a destroyed object, so the method returns without re-arming the timer.
      if (this == null || this.gameObject == null)
      {
        return;
      }
      // Before ShowPanel has loaded the detail, nothing is shown and the timer is not re-armed.
      // The call from ShowPanel starts the loop.
      if (m_currentData == null)
      {
        return;
      }
      m_countDown.supportRichText = true;
      m_countDown.text = m_currentData.DurationTimeCountDownContent;
      if (m_currentData.ActivityOver)
      {
        m_State.gameObject.SetActive(false);
      }
      else
      {
        // The state badge is visible only while the activity is not over and its State equals 1.
        m_State.gameObject.SetActive(m_currentData.State.Equals(1));
      }

      // Removing the timer before adding it keeps CountDown registered once, so the call from
      // ShowPanel does not stack a second timer.
      TimerManager.RemoveTimer(CountDown);
      TimerManager.AddTimer(1, CountDown, true);
    }

    #endregion

    /// <summary>
    /// 设置活动的父层,如果想在别的界面打开该活动界面需要重新设置父类
    /// </summary>
    public void SetParent(Transform parent)
    {
      m_parent = parent;
      // Passing false keeps the window's local layout under the new parent, and the scale is reset
      // to 1 so the window keeps its size.
      transform.SetParent(m_parent, false);
      transform.localScale = Vector3.one;
    }
    /// <summary>
    /// 设置活动关键信息
    /// </summary>
    /// <param name="info"></param>
    public void SetActivityShortInfo(ActivityShortInfo info)
    {
      m_ActivityShortInfo = info;
      // The object is renamed to the script name, a $ sign and the sid, for example a sid of 12
      // gives a name ending in $12.
      gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
    }
    /// <summary>
    /// 界面信息展示
    /// </summary>
    private void ShowPanel()
    {
      // Reads the detail cached by the earlier request. It is fetched as
      // ActivityDataSociatyMapBoss, so the model must hold that type for this sid.
      m_currentData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataSociatyMapBoss>(m_ActivityShortInfo.sid);
      //排行榜图片
      if (m_currentData.IconArray[1] != "")
      {
        // IconArray needs at least two entries. An empty string at index 1 leaves the image the
        // prefab already has.
        m_InfoRootImage.LoadImage(m_currentData.IconArray[1]);
      }

      m_Desc.text = m_currentData.desc;
      CountDown();
      // The rank list is reset before the new request, so it holds no earlier result while the
      // reply is pending.
      nowRankAwardList = null;
      nowRankList = null;
      // Requests the MapBoss rank list for this activity's sid, passing 1 and RankMaxCount (100).
      // The reply goes to InitRankData.
      RankModel.Inst.GetActivityDataRankList(RankType.MapBoss, m_currentData.sid, 1, RankMaxCount, delegate(List<RankData> list)
      {
        InitRankData(list);
      });
    }
    /// <summary>
    /// 初始化活动数据
    /// </summary>
    /// <param name="list"></param>
    private void InitRankData(List<RankData> list)
    {
      // The reply must contain at least the player's own entry at index 0. Removing it leaves only
      // the shared ranks, so a reply of 101 entries becomes 100 rows.
      SelfRankData slefRankData = list[0] as SelfRankData;
      list.RemoveAt(0);
      nowRankList = list;
      //自己排名情况
      ShowRankTop(slefRankData);
      //界面信息
      m_MyScrollList.StartUpdataDragInfo(nowRankList.Count, RefreshItem, "TSUprefabs/MapBossRankActivityWindow/MapBossRankRankItem");
    }

    /// <summary>
    /// 显示自己排名
    /// </summary>
    /// <param name="data"></param>
    private void ShowRankTop(SelfRankData data)
    {
      // These parts are looked up again on every call rather than cached in OnAwake.
      Transform top = m_Transform.Find("panel/Top");
      Text tittle = top.Find("tittle").GetComponent<Text>();
      Text myRankText = top.Find("myRank").GetComponent<Text>();
      //显示自己分数
      if (data.CurrentRanking.Equals(0))
      {
        myRankText.text = ColorTools.HandlerTextAddColor(new Color(1f, 1f, 1f), Lang.get("CityLevelRankActivityWindow_1"));
      }
      else
      {
        myRankText.text = ColorTools.HandlerTextAddColor(new Color(1f, 1f, 1f), Lang.get("PersonRankActivityWindow_4") +
          Lang.get("lansign1")) +
          ColorTools.HandlerTextAddColor(new Color(0.5372549f, 0.6862745f, 0.4f), data.CurrentRanking.ToString());
      }
      AorButton previewBtn = top.Find("previewBtn").GetComponent<AorButton>();
      AorButton helpBtn = top.Find("helpBtn").GetComponent<AorButton>();
      // The handlers read m_currentData when clicked, not when they are added, so they always use
      // the latest loaded detail.
      UIUtils.JustAddOneButtonEvent(previewBtn, delegate
      {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityPreviewAwardWindow, ELoadType.Default, m_currentData.ActivityRankAwardList);
      });
      UIUtils.JustAddOneButtonEvent(helpBtn, delegate
      {
        ActivityConfig config = null;
        // Scans every ActivityConfig for the one whose ScripeType equals this activity's script
        // name. If none matches, config keeps the last entry checked.
        long[] idList = ConfigManager.Instance.GetConfigSidDic<ActivityConfig>();
        for (int i = 0; i < idList.Length; i++)
        {
          config = ConfigManager.Instance.GetConfigFromDic<ActivityConfig>(idList[i]);
          if (config.ScripeType.Equals(m_currentData.ScriptName))
          {
            break;
          }
        }
        List<string> helpInfo = new List<string>();
        // The help lines are copied one by one into a new List, which is what the help window is
        // opened with.
        for (int i = 0; i < config.HelpInfo.Length; i++)
        {
          helpInfo.Add(config.HelpInfo[i]);
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityHelpWindow, ELoadType.Default, helpInfo);
      });
    }
    private void RefreshItem(Transform Trns, int index)
    {
      // Rows built from the prefab may lack the item component at first. It is added on first use
      // and found again on later refreshes.
      MapBossRankActivityItem item = Trns.GetComponent<MapBossRankActivityItem>();
      if (null == item)
      {
        item = Trns.gameObject.AddComponent<MapBossRankActivityItem>();
      }
      // The index from the scroll list points into nowRankList, and each entry there is expected
      // to be a MapBossRankData.
      item.InitView(nowRankList[index] as MapBossRankData, m_ActivityShortInfo);
    }
    private void CloseView()
    {
      ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBossRankActivityWindow, null);
    }
  }
}
