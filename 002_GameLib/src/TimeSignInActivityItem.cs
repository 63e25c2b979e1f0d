/*
 * One day of a timed sign-in activity. RefreshItem stores the activity sid, the day's data and its
 * index, then sets the day label, the claim button or claimed stamp, and a nested list of reward
 * items. SignInBtn uses those stored values to send the claim. On reply it shows the rewards,
 * marks the day ALREADY, and calls RefreshItem again with the same arguments.
 */
using UnityEngine;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Config;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;

namespace GameLib
{
  public class TimeSignInActivityItem : MonoSwitch
  {
    private UnityEngine.UI.Text m_BtnTxt;
    private UnityEngine.UI.Text m_DecTxt;
    private AorImage m_StateImg;
    private AorButton m_SignInBtn;
    private AorImage m_SignInImg;
    private MyScrollList m_MyScrollList;
    private UnityEngine.UI.ScrollRect m_ScrollRect;
    private UnityEngine.Transform m_Transform;
    private int m_ActivitySid;
    private TimeSignInActivityRechargeData m_TimeSignInActivityRechargeData;
    private int m_Index = -1;

    private void Awake()
    {
      m_Transform = transform;
      m_StateImg = m_Transform.Find("img").GetComponent<AorImage>();
      m_SignInBtn = m_Transform.Find("btn").GetComponent<AorButton>();
      m_SignInImg = m_Transform.Find("btn").GetComponent<AorImage>();
      m_BtnTxt = m_Transform.Find("btn/Text").GetComponent<UnityEngine.UI.Text>();
      m_DecTxt = m_Transform.Find("Desc").GetComponent<UnityEngine.UI.Text>();
      m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
      m_ScrollRect = m_Transform.Find("ScrollList").GetComponent<UnityEngine.UI.ScrollRect>();

      // The inner reward list's ScrollRect is switched off, so the list does not respond to drags.
      m_ScrollRect.enabled = false;
    }

    private void Start()
    {
    }
    private void SignInBtn()
    {

      // This relies on RefreshItem having stored the activity sid and data first. It is hooked to
      // the button only while the day is in the CAN state.
      GameNetBase.getNet<ActivityNet>().Get(m_ActivitySid, m_TimeSignInActivityRechargeData.Sid, 0, delegate(ErlArray erlArray)
      {
        List<AwardData> awardList = PlayerModel.Inst.ParseAward(erlArray, 2);
        GetAwardManager.Instance.ShowGetAwardWindow(awardList, AwardCloseType.AutoClose);
        // Only the local data is marked claimed. The refresh that follows hides the button and
        // shows the stamp image.
        m_TimeSignInActivityRechargeData.ItemState = eItemstate.ALREADY;
        RefreshItem(m_TimeSignInActivityRechargeData, m_ActivitySid, m_Index);
      });
    }
    public void RefreshItem(TimeSignInActivityRechargeData data, int activitySid, int index)
    {
      m_ActivitySid = activitySid;
      m_TimeSignInActivityRechargeData = data;
      m_Index = index;
      // The day label uses index + 1 turned into a Chinese number word, so index 0 reads as the
      // first day.
      m_DecTxt.text = Lang.get("BattleReportView_7") + StringUtils.GetChineseNumDesc((index + 1)) + Lang.get("Unit_Day");
      // CANNOT greys the button, and ALREADY hides it and enables the stamp image instead.
      m_SignInBtn.SetGray(eItemstate.CANNOT == data.ItemState);
      m_SignInBtn.gameObject.SetActive(!(eItemstate.ALREADY == data.ItemState));
      m_StateImg.enabled = eItemstate.ALREADY == data.ItemState;

      switch (data.ItemState)
      {
        case eItemstate.CAN:
          m_BtnTxt.text = Lang.get("TS_MainPage_7");
          m_SignInImg.LoadImage("AtlasTest/Activity/Activity2_RGB", "btn_4");
          // Any earlier registration is removed first so the handler is registered only once.
          m_SignInBtn.onClick.RemoveListener(SignInBtn);
          m_SignInBtn.onClick.AddListener(SignInBtn);
          break;
        case eItemstate.CANNOT:
          m_SignInImg.LoadImage("AtlasTest/Activity/Activity2_RGB", "btn_3");
          // A row that was claimable before loses its click handler, so tapping a day that cannot
          // be claimed does nothing.
          m_SignInBtn.onClick.RemoveListener(SignInBtn);
          m_BtnTxt.text = Lang.get("FirstWeekTaskPanel_1");
          break;
        case eItemstate.ALREADY:
          // Nothing else is needed here, because the button is already hidden above.
          break;
      }
      // The reward list is rebuilt on every refresh, including the refresh after a claim.
      m_MyScrollList.StartUpdataDragInfo(data.PreAwardDataList.Count, RefreshBagItem, "CommRes/Common/Items/BagItem");

    }
    /// <summary>
    /// 这个接口是MyScrollList插件的回调，可以通过物体名字映射数据数组里面的数据，
    /// 此处的数据是动态加载的，相对来说，比静态加载性能稍微差点
    /// </summary>
    /// <param name="Trns">Trns.</param>
    /// <param name="index">Index.</param>
    public void RefreshBagItem(UnityEngine.Transform Trns, int index)
    {
      // Reward icons are drawn at 80% of the prefab's size.
      Trns.localScale = Vector3.one * 0.8f;
      ItemPref _bagItem = Trns.GetComponent<ItemPref>();
      // Reads from the data stored by the last RefreshItem call, so that call must come before the
      // list asks for items.
      AwardData data = m_TimeSignInActivityRechargeData.PreAwardDataList[index];
      ItemData tmpItemData = ItemData.GetNewItemData(data.sid, null, data.num);
      // A fresh ItemData is built from each reward's sid and count, then the item's name is
      // hidden.
      _bagItem.SetData(tmpItemData, true, false);
      _bagItem.ShowName(false, false, null);
    }
  }
}
