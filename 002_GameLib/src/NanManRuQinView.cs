using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using HonorCore;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
  /// <summary>
  /// Lists map monsters of the guild boss activity; alive ones show area, position and progress,
  /// defeated ones a respawn countdown.
  /// </summary>
  internal class NanManRuQinView : AorWindowBase
  {
    private AorRawImage maskBg;
    private AorRawImage titleBg;
    private MyScrollList myScrollList;
    Text timer;
    AorButton jumpBtn;
    GameObject jumpArrow;
    List<ScrollListData> dataList;

    ActivityDataSociatyMapBoss actData;

    /// <summary>
    /// One row of the list; a row with resurgenceTime of -1 is an alive monster, any other value
    /// marks one waiting to respawn.
    /// </summary>
    class ScrollListData
    {
      public long uid;
      public int posInt;
      public int nowNum;
      public int allNum;
      /// <summary>怪物复活时间</summary>
      public int resurgenceTime = -1;

      int[] posArr;
      MapMonsterConfig config;
      long sid = -1;
      /// <summary>
      /// Decoded once from posInt on first read and cached, so posInt must be set before the first
      /// access.
      /// </summary>
      public int[] PosArr
      {
        get
        {
          if (posArr == null)
          {
            var uv = MapUtils.StrToUV(posInt.ToString());
            posArr = new int[] { (int)uv.x, (int)uv.y };
          }
          return posArr;
        }
      }
      /// <summary>
      /// -1 means not yet looked up; the lookup from uid runs once and the result is cached.
      /// </summary>
      public long Sid
      {
        get
        {
          if (sid == -1)
          {
            sid = GameUtils.GetMonsterSidForUid(uid);
          }
          return sid;
        }
      }
      /// <summary>
      /// Needs Sid, hence uid, to be set before first use; null results are retried on every read.
      /// </summary>
      public MapMonsterConfig Config
      {
        get
        {
          if (config == null)
            config = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(Sid);
          return config;
        }
      }
    }


    public override void OnAwake()
    {
      base.OnAwake();

      Transform trans = transform;

      maskBg = trans.Find("ViewMask").GetComponent<AorRawImage>();
      maskBg.LoadImage("TextureTest/bg_Common");

      titleBg = trans.Find("RawImage").GetComponent<AorRawImage>();
      timer = titleBg.transform.Find("Timer").GetComponent<Text>();
      jumpArrow = timer.transform.Find("Arrow").gameObject;
      jumpBtn = timer.GetComponent<AorButton>();

      myScrollList = trans.Find("ScrollList").GetComponent<MyScrollList>();
      trans.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(Close);
    }

    protected override void OnStart()
    {
      base.OnStart();

      titleBg.LoadImage("TextureTest/Activity/NamManRuQin_BG", (_rawImage) =>
      {
        _rawImage.Alpha = 0.8f;
      });

      dataList = new List<ScrollListData>();
      // Takes the first activity of this type; an empty list would throw here.
      actData = ActivityModel.Inst.GetActivityListByType<ActivityDataSociatyMapBoss>("active_corps_boss")[0];
      RefreshDataAndView();

      // Replacing the event drops listeners added earlier, so the button opens only the activity
      // window.
      jumpBtn.onClick = new Button.ButtonClickedEvent();
      jumpBtn.onClick.AddListener(() =>
      {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityWindow, ELoadType.Default, "active_corps_boss");
      });
    }

    private void Close()
    {
      ShowWindowManager.Instance.CloseUI(Def.eWindowType.NanManRuQinView, null);
    }
    /// <summary>
    /// Guards against overlapping requests while a reply is pending; it is only cleared inside the
    /// reply callback.
    /// </summary>
    bool OnGetData;
    void RefreshDataAndView()
    {
      if (OnGetData)
        return;
      OnGetData = true;

      GameNetBase.getNet<ActivityNet>().GetActivityEctraInfo(actData.sid, 0, 0, (_erlarr) =>
      {
        // The list is rebuilt wholesale from each reply, so rows never accumulate across
        // refreshes.
        dataList.Clear();
        if (_erlarr != null && _erlarr.Value.Length > 0)
        {
          // Element 0 holds alive monsters as uid, position, current and total counts; element 1
          // holds waiting monsters as uid and respawn time.
          ErlArray indexArray = _erlarr.Value[0] as ErlArray;
          for (int i = 0; i < indexArray.Value.Length; i++)
          {
            ErlArray value = indexArray.Value[i] as ErlArray;
            ScrollListData data = new ScrollListData();
            data.uid = StringUtils.Str2Long(value.Value[0].GetValueString());
            data.posInt = StringUtils.Str2Int(value.Value[1].GetValueString());
            data.nowNum = StringUtils.Str2Int(value.Value[2].GetValueString());
            data.allNum = StringUtils.Str2Int(value.Value[3].GetValueString());
            dataList.Add(data);
          }

          ErlArray waitArray = _erlarr.Value[1] as ErlArray;
          for (int i = 0; i < waitArray.Value.Length; i++)
          {
            ErlArray value = waitArray.Value[i] as ErlArray;
            ScrollListData data = new ScrollListData();
            data.uid = StringUtils.Str2Long(value.Value[0].GetValueString());
            data.resurgenceTime = StringUtils.Str2Int(value.Value[1].GetValueString());
            dataList.Add(data);
          }
        }
        // Alive rows (-1) sort before any waiting row with a non-negative time, then by level, so
        // the earliest respawn comes first among waiting rows.
        dataList = dataList.OrderBy(t => t.resurgenceTime).ThenBy(t => t.Config.Lv).ToList();
        ShowPanel();
        OnGetData = false;
      });
    }
    void ShowPanel()
    {
      // Called before filling the scroll list, so the tick also restarts here.
      OnTimer();
      myScrollList.StartUpdataDragInfo(dataList.Count, RefreshItem, "TSUprefabs/NanManRuQinView/NanManRuQinItem");
    }
    void OnTimer()
    {
      // Unity's overloaded == makes this true once the window is destroyed, stopping the repeating
      // timer callback from touching dead UI.
      if (this == null || this.gameObject == null)
        return;
      var count = actData.GetDurationTimeCountDown();
      if (jumpArrow.activeSelf != count > 0)
        jumpArrow.SetActive(count > 0);
      if (count > 0)
        timer.text = Lang.get("Activity_NanManRuQin_Tip1", TimeUtils.ConvertSecondSTo_h_m_s(count));
      else//当前时间类型需要倒计时的数据结束时
        timer.text = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));

      for (int i = 0; i < myScrollList.Items.Count; i++)
      {
        if (myScrollList.Items[i] == null)
          continue;

        // Items are named by their data index, which maps a pooled item back to its row.
        int index = StringUtils.Str2Int(myScrollList.Items[i].name);
        // Only waiting rows need a per-second redraw; alive rows are skipped.
        if (index >= dataList.Count || dataList[index].resurgenceTime == -1)
          continue;


        // A passed respawn time asks the server again; the OnGetData guard keeps this to one
        // request even if several rows expire in the same tick.
        if (dataList[index].resurgenceTime < TimeKit.GetSecondTime())
        {
          RefreshDataAndView();
        }
        RefreshItem(myScrollList.Items[i].transform, index);
      }
      // Removing before adding keeps a single registration however often this method is
      // re-entered.
      TimerManager.RemoveTimer(OnTimer);
      TimerManager.AddTimer(1, OnTimer, true);
    }

    private void RefreshItem(Transform _trns, int _index)
    {
      ScrollListData _data = dataList[_index];
      _trns.Find("Name").GetComponent<Text>().text = _data.Config.name;
      _trns.Find("Lv").GetComponent<Text>().text = Lang.get("Common_Level_4", _data.Config.Lv);
      Transform Info1 = _trns.Find("Info1");
      Info1.gameObject.SetActive(_data.resurgenceTime == -1);
      Text readyTimer = _trns.Find("readyTimer").GetComponent<Text>();
      AorButton btn = _trns.Find("Button").GetComponent<AorButton>();
      // Pooled items are reused, so the old listeners are replaced rather than stacked.
      btn.onClick = new Button.ButtonClickedEvent();
      Text btnText = btn.transform.Find("Text").GetComponent<Text>();
      if (_data.resurgenceTime == -1)
      {
        Info1.Find("Area").GetComponent<Text>().text = MapModel.Instance.GetAreaForUV(_data.PosArr[0], _data.PosArr[1]).name;
        Text posText = Info1.Find("Pos").GetComponent<Text>();
        posText.text = Lang.get("Common_PositionShow", _data.PosArr[0], _data.PosArr[1]);
        Info1.Find("Num").GetComponent<Text>().text = Lang.get("Activity_NanManRuQin_Tip2", _data.nowNum, _data.allNum);
        Slider slider = Info1.Find("Slider").GetComponent<Slider>();
        slider.maxValue = _data.allNum;
        slider.value = _data.nowNum;
        btnText.text = Lang.get("Activity_NanManRuQin_Tip7");
        btn.SetGray(false);
        btn.onClick.AddListener(() =>
        {
          FunctionGuide.Instance.GuideMapView(() =>
          {
            MapViewController.JumpMapPoint(_data.PosArr[0], _data.PosArr[1], MapJumpType.OpenMenu, null);
          });
        });
        AorButton posBtn = posText.transform.GetComponent<AorButton>();
        posBtn.onClick = new Button.ButtonClickedEvent();
        posBtn.onClick.AddListener(() =>
        {
          FunctionGuide.Instance.GuideMapView_Pos(_data.PosArr[0], _data.PosArr[1], null, MapJumpType.JustShowSelect);
        });
        readyTimer.text = "";
      }
      else
      {
        // Seconds left until respawn; for example, respawn at 1000 and now 940 gives 60.
        int remainTime = _data.resurgenceTime - TimeKit.GetSecondTime();
        btn.SetGray(true);
        // Shows the pending state when the time has passed but fresh data has not yet arrived.
        if (remainTime < 0)
        {
          readyTimer.text = Lang.get("Activity_NanManRuQin_Tip6");
          btnText.text = Lang.get("Activity_NanManRuQin_Tip5");
        }
        else
        {
          readyTimer.text = TimeUtils.GetTimeChineseDesc(remainTime) + Lang.get("Activity_NanManRuQin_Tip4");
          btnText.text = Lang.get("Activity_NanManRuQin_Tip5");
        }
      }
    }

  }
}
