/*
 * The society donation window. It shows three donation options taken from
 * SociatySystemContributeConfig, progress bars for experience and tech donated against the caps
 * for the society's level, and the remaining donation count. OnStart reads the SociatyData from
 * the window's start arguments, loads the config list and builds the panels. It also subscribes
 * InitInfoView to the UpdateSociatyContributeWindow global event, and OnDestroy removes that
 * subscription. A donation runs through the button handler bound in InitPanelInfo: resource
 * checks, a remaining-count check, then a server request. The reply updates the model's tallies,
 * deducts the cost, shows the awards and redraws the panel, the limit text and the bars.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
  public class SociatyContributeWindow : AorWindowBase
  {
    private AorButton m_close;

    /// <summary>
    /// Its Level sets the donation caps and its contributionTimes decides whether the donate
    /// buttons are replaced by the finished markers.
    /// </summary>
    private SociatyData m_SociatyData;
    private AorRawImage m_AorRawImage;
    private AorButton m_donateInfoBtn;

    private AorText m_limitText;

    private AorImage m_SliExpImage;
    private AorImage m_SliTecImage;

    private Slider m_SliderExp;
    private Slider m_SliderTec;

    private Text m_SliderExpText;
    private Text m_SliderTecText;
    private Transform m_InfoPanel1;
    private Transform m_InfoPanel2;
    private Transform m_InfoPanel3;

    private Transform _done1;
    private Transform _done2;
    private Transform _done3;

    private AorButton _BtnOnce1;
    private AorButton _BtnOnce2;
    private AorButton _BtnOnce3;

    /// <summary>
    /// Filled in OnStart. Entries 0, 1 and 2 feed InfoPanel1, InfoPanel2 and InfoPanel3 in that
    /// order, so the config needs at least three entries.
    /// </summary>
    List<SociatySystemContributeConfig> configArr;

    private Transform m_Transform;
    private GameObject mDesPanel;
    private GameObject mAwardDesPanel;
    private AorButton desCloseBtn;
    private AorButton awardDseCloseBtn;
    private GameObject awardItem;

    public override void OnAwake()
    {
      base.OnAwake();
      m_Transform = transform;
      var win = m_Transform.Find("Window#");
      m_close = win.Find("Background/closeBtn/close").GetComponent<AorButton>();
      m_close.onClick.AddListener(Close);

      m_InfoPanel1 = win.Find("Panel/InfoPanel1");
      m_InfoPanel2 = win.Find("Panel/InfoPanel2");
      m_InfoPanel3 = win.Find("Panel/InfoPanel3");

      m_limitText = win.Find("Panel/numText").GetComponent<AorText>();

      m_donateInfoBtn = win.Find("Panel/DonateInfoBtn").GetComponent<AorButton>();

      m_SliExpImage = win.Find("Panel/DonateLimit/Sld_Exp/SliExpImage").GetComponent<AorImage>();
      m_SliTecImage = win.Find("Panel/DonateLimit/Sld_Tec/SliTecImage").GetComponent<AorImage>();

      m_SliderExp = win.Find("Panel/DonateLimit/Sld_Exp").GetComponent<Slider>();
      m_SliderTec = win.Find("Panel/DonateLimit/Sld_Tec").GetComponent<Slider>();

      m_SliderExpText = win.Find("Panel/DonateLimit/Sld_Exp/LimitText").GetComponent<Text>();
      m_SliderTecText = win.Find("Panel/DonateLimit/Sld_Tec/LimitText").GetComponent<Text>();

      _done1 = m_InfoPanel1.Find("Finish");
      _done2 = m_InfoPanel2.Find("Finish");
      _done3 = m_InfoPanel3.Find("Finish");

      _BtnOnce1 = m_InfoPanel1.Find("BtnOnce").GetComponent<AorButton>();
      _BtnOnce2 = m_InfoPanel2.Find("BtnOnce").GetComponent<AorButton>();
      _BtnOnce3 = m_InfoPanel3.Find("BtnOnce").GetComponent<AorButton>();

      // The ExpDesc and AwardDesc objects are both the panel shown and the button that hides it,
      // so a click anywhere on them closes them.
      desCloseBtn = win.GetChild<AorButton>("ExpDesc");
      awardDseCloseBtn = win.GetChild<AorButton>("AwardDesc");
      mDesPanel = win.GetChild("ExpDesc").gameObject;
      mAwardDesPanel = win.GetChild("AwardDesc").gameObject;
      awardItem = win.Find("Panel/DesItem").gameObject;
      UIUtils.JustAddOneButtonEvent(m_donateInfoBtn, () =>
      {
        GameAudioManager.Inst.PlayAudioByID(113);
        mDesPanel.SetActive(true);
      });
      UIUtils.JustAddOneButtonEvent(desCloseBtn, () =>
      {
        GameAudioManager.Inst.PlayAudioByID(102);
        mDesPanel.SetActive(false);
      });
      UIUtils.JustAddOneButtonEvent(awardDseCloseBtn, () =>
      {
        mAwardDesPanel.SetActive(false);
      });
    }

    protected override void OnStart()
    {
      base.OnStart();
      // The first start argument is cast with as, so m_SociatyData is null if that argument is not
      // a SociatyData.
      m_SociatyData = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyContributeWindow, null)[0] as SociatyData;

      configArr = new List<SociatySystemContributeConfig>();
      ConfigManager.Instance.GetConfigDic(configArr);
      InitInfoView();
      // InitInfoView takes params object[] so it matches the global event's handler signature, and
      // each event fires a full rebuild.
      Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateSociatyContributeWindow, InitInfoView);

      InitAwardDescInfo();
    }

    /// <summary>
    ///   Inits the view.
    /// </summary>
    private void InitInfoView(params object[] args)
    {
      // Rebuilds all three panels. Each InitPanelInfo call clears and recreates its reward icons
      // and rebinds its buttons.
      InitPanelInfo(m_InfoPanel1, 0);
      InitPanelInfo(m_InfoPanel2, 1);
      InitPanelInfo(m_InfoPanel3, 2);

      UpdateSliderInfo();

      RefreshDonateLimitTip();
    }

    private void UpdateSliderInfo()
    {
      m_SliExpImage.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_SociatyExp));
      m_SliTecImage.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_SociatyTecPoint));

      m_SliderExpText.text = SociatySystemModel.Inst.CurDonateExp + "/" + SociatySystemModel.Inst.MaxDonateExp(m_SociatyData.Level);
      // The cast to float avoids integer division. For example, 300 donated against a cap of 1200
      // gives a slider value of 0.25.
      m_SliderExp.value = (float)SociatySystemModel.Inst.CurDonateExp / SociatySystemModel.Inst.MaxDonateExp(m_SociatyData.Level);

      m_SliderTecText.text = SociatySystemModel.Inst.CurDonateTec + "/" + SociatySystemModel.Inst.MaxDonateTec(m_SociatyData.Level);
      m_SliderTec.value = (float)SociatySystemModel.Inst.CurDonateTec / SociatySystemModel.Inst.MaxDonateTec(m_SociatyData.Level);
    }

    /// <summary>
    /// Fills the reward preview panel by cloning its "Des" template once per reward of
    /// configArr[index]. The shown code calls it only with the default index 0.
    /// </summary>
    private void InitAwardDescInfo(int index = 0)
    {
      var root = mAwardDesPanel.GetChild("Panel/DesRoot").transform;
      root.ClearChildren();
      var previewDes = root.parent.Find("Des").gameObject;

      // Each getReward entry holds an item id at [0] and a count at [1], and GetLength(0) gives
      // the number of entries.
      for (var i = 0; i < configArr[index].getReward.GetLength(0); i++)
      {
        var item = ItemData.GetNewItemData(configArr[index].getReward[i][0], "", (int)configArr[index].getReward[i][1]);
        var go = previewDes.AddChild(root);
        go.SetActive(true);
        go.transform.Find("Des").GetComponent<Text>().text = item.name;
        go.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage(item.baseData.alphaIcon);
      }
    }

    private void InitPanelInfo(Transform root, int index)
    {
      // The config's ResId is read as a ResType. It picks the cost icon and which balance check
      // the donate button runs.
      var _resType = (ResType)(int)configArr[index].ResId;
      var desRoot = root.Find("DesRoot");
      // Clearing first keeps repeated calls (after each donation or global event) from piling up
      // duplicate icons.
      desRoot.ClearChildren();
      AorButton desButton;
      for (var i = 0; i < configArr[index].getReward.GetLength(0); i++)
      {
        var item = ItemData.GetNewItemData(configArr[index].getReward[i][0], "", (int)configArr[index].getReward[i][1]);
        var go = awardItem.AddChild(desRoot);
        go.SetActive(true);
        go.transform.Find("Des").GetComponent<Text>().text = item.count.ToString();
        go.transform.Find("RawImage").GetComponent<AorRawImage>().LoadImage(item.baseData.alphaIcon);
      }
      desButton = desRoot.GetComponent<AorButton>();
      UIUtils.JustAddOneButtonEvent(desButton, () =>
      {
        mAwardDesPanel.SetActive(true);
      });
      var cost = root.Find("Cost");
      var resImg = root.Find("Cost/Text/Image").GetComponent<AorImage>();
      var mText = root.Find("Cost/Text").GetComponent<Text>();
      resImg.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(_resType), (img) =>
      {
        img.SetNativeSize();
      });
      mText.text = configArr[index].Cost.ToString();

      var done = root.Find("Finish").gameObject;
      var _BtnOnce = root.Find("BtnOnce").GetComponent<AorButton>();
      done.SetActive(false);

      // This gate sets the buttons and finished markers of all three panels whatever the index is.
      // Once contributionTimes reaches MaxDonateCount, every panel shows Finish. Otherwise every
      // button is shown and greyed when CurrLeftDonateNum is 0 or less.
      if (m_SociatyData.contributionTimes >= SociatySystemModel.Inst.MaxDonateCount)
      {
        _BtnOnce1.gameObject.SetActive(false);
        _done1.gameObject.SetActive(true);

        _BtnOnce2.gameObject.SetActive(false);
        _done2.gameObject.SetActive(true);

        _BtnOnce3.gameObject.SetActive(false);
        _done3.gameObject.SetActive(true);
      }
      else
      {
        bool _canDonate = SociatySystemModel.Inst.CurrLeftDonateNum() > 0;
        _BtnOnce1.gameObject.SetActive(true);
        _BtnOnce1.SetGray(!_canDonate);
        _BtnOnce2.gameObject.SetActive(true);
        _BtnOnce2.SetGray(!_canDonate);
        _BtnOnce3.gameObject.SetActive(true);
        _BtnOnce3.SetGray(!_canDonate);

        int mIndex = index;
        UIUtils.JustAddOneButtonEvent(_BtnOnce, delegate
        {
          // Rmb is checked with the extra true argument and simply returns when short. Money shows
          // a confirm dialog when short. Other resource types skip the balance check.
          if (_resType == ResType.Res_Rmb)
          {
            if (!PlayerModel.Inst.CheckCoinEnough(_resType, configArr[mIndex].Cost, true))
            {
              return;
            }
          }
          else if (_resType == ResType.Res_Money)
          {
            if (!PlayerModel.Inst.CheckCoinEnough(_resType, configArr[mIndex].Cost))
            {
              PopViewManager.Instance.ShowConfirmView(Lang.get("Common_Money_No_Enough"),
                              Lang.get("Common_Title"), "", null);

              return;
            }
          }
          // A greyed button can still be clicked, so this check shows the "limit reached" tip in
          // place of a request.
          if (SociatySystemModel.Inst.CurrLeftDonateNum() <= 0)
          {
            var resName = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(configArr[mIndex].ResId).name + Lang.get("SociatyContributeWindow_2");   //今日捐赠次数已满
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_SociatyDonate3", resName));
          }
          else
          {
            // Sends the config id with a donation count of 1.
            GameNetBase.getNet<SociatySystemNet>().SociatyContribution((int)configArr[mIndex].id, 1, (info) =>
            {
              // Value[0] of the reply is the award array, parsed with ParseAward(…, 2). Value[1]
              // is the new donation count, read further down.
              var erlArray = ((info as ErlArray).Value[0] as ErlArray);


              var awards = PlayerModel.Inst.ParseAward(erlArray, 2);

              for (var i = 0; i < awards.Count; i++)
              {
                // Awards whose sid is 90020 add to CurDonateTec, and those with sid 90000 add to
                // CurDonateExp; other awards are only displayed. For example, a num of 50 takes
                // CurDonateExp from 300 to 350.
                if (awards[i].sid == 90020L)
                {
                  SociatySystemModel.Inst.CurDonateTec += awards[i].num;
                }
                else if (awards[i].sid == 90000L)
                {
                  SociatySystemModel.Inst.CurDonateExp += awards[i].num;
                }
              }
              // The cost is deducted locally only after the server confirms the donation.
              PlayerModel.Inst.UseCoinResource((ResType)(int)configArr[mIndex].ResId, configArr[mIndex].Cost);
              GetAwardManager.Instance.ShowGetAwardWindow(awards);
              // The increment happens before the redraw, so the MaxDonateCount gate in
              // InitPanelInfo sees this donation.
              m_SociatyData.contributionTimes++;
              InitPanelInfo(root, mIndex);
              PopViewManager.Instance.ShowFloatView(Lang.get("SociatyContributeWindow_3"));

              var num = StringUtils.Str2Int((info as ErlArray).Value[1].GetValueString());

              // The server's count replaces the local value, and the limit tip and sliders are
              // then recomputed from the model.
              SociatySystemModel.Inst.CurDonateNum = num;
              RefreshDonateLimitTip();
              UpdateSliderInfo();
            });
          }
        });
      }
    }

    /// <summary>
    ///   刷新捐献次数描述
    /// </summary>
    private void RefreshDonateLimitTip()
    {
      // A remaining count of zero is drawn in red. For example, with MaxDonateCount 5 the text
      // reads a red "0" followed by "/5".
      var leftnum = SociatySystemModel.Inst.CurrLeftDonateNum();
      var leftStr = leftnum.ToString();
      if (leftnum == 0)
        leftStr = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, leftStr);
      m_limitText.text = leftStr + "/" +
                         SociatySystemModel.Inst.MaxDonateCount;
    }

    private void Close()
    {
      ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyContributeWindow);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      // Unsubscribing stops the global event from calling into a destroyed window.
      Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateSociatyContributeWindow, InitInfoView);
    }
  }
}
