/*
 * One member row in the list used to assign or remove a city's officeholder. OnAwake caches the
 * widgets and OnStart binds the set and cancel buttons once. InitItem supplies the city, the
 * member, the mode and the owning SoicatyCityerSetting window, and shows exactly one of the two
 * buttons. After the server confirms a change, each handler writes the result into the
 * MapTownModel.TownDataS entry keyed by the city's SID, then tells the window to close and
 * refresh.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
  internal class SociatyCityerSetItem : MonoSwitch
  {
    private AorImage m_position;
    private AorText m_name;
    private AorText m_level;
    private AorText m_lastLoginTime;
    private AorButton m_BtnSetPosition;
    private AorButton m_BtnCanalePosition;
    /// <summary>
    /// Together with mInfoWindow and mCitydata, this is set only by InitItem and read by both
    /// handlers, so InitItem must run before either button is clicked.
    /// </summary>
    private SociatyMemberData CurrentData;
    private SoicatyCityerSetting mInfoWindow;
    private SociatyCityData mCitydata;

    /// <summary>
    ///   当脚本实例被载入时调用
    /// </summary>
    public override void OnAwake()
    {
      base.OnAwake();
      m_position = UIUtils.GetChild<AorImage>(transform, "position");
      m_name = UIUtils.GetChild<AorText>(transform, "name");
      m_level = UIUtils.GetChild<AorText>(transform, "level");
      m_lastLoginTime = UIUtils.GetChild<AorText>(transform, "lastLoginTime");
      m_BtnSetPosition = UIUtils.GetChild<AorButton>(transform, "BtnSetPosition");
      m_BtnCanalePosition = UIUtils.GetChild<AorButton>(transform, "BtnCanclePosition");
    }

    protected override void OnStart()
    {
      base.OnStart();
      // Listeners are added here rather than in InitItem, so calling InitItem again does not stack
      // handlers.
      m_BtnSetPosition.onClick.AddListener(SetPosition);
      m_BtnCanalePosition.onClick.AddListener(CanclePosition);
    }

    /// <summary>
    ///   Inits the view.
    /// </summary>
    /// <param name="data">Data.</param>
    public void InitItem(SociatyCityData citydata, SociatyMemberData data, bool isCancle, SoicatyCityerSetting infoWindow)
    {
      // When isCancle is true only the cancel button is shown; when it is false only the set
      // button is shown.
      m_BtnCanalePosition.gameObject.SetActive(isCancle);
      m_BtnSetPosition.gameObject.SetActive(!isCancle);
      mCitydata = citydata;
      mInfoWindow = infoWindow;
      CurrentData = data;
      // The member's Position value, converted with ToString, is used directly as the sprite name.
      m_position.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", CurrentData.Position.ToString());
      m_name.text = CurrentData.name;
      m_level.text = "Lv." + CurrentData.Level;
      m_lastLoginTime.text = CurrentData.GetLastLoginTime();
    }

    private void SetPosition()
    {
      GameNetBase.getNet<SociatySystemNet>()
        .SetSociatyCityer(
          CurrentData.Uid,
          mCitydata.config.id.ToString(),
          () =>
          {
            // The local town record is updated only after the server callback. It takes the
            // member's name and the member's string Uid parsed to a long.
            MapTownModel.Instance.TownDataS[mCitydata.SID].cityer = CurrentData.name;
            MapTownModel.Instance.TownDataS[mCitydata.SID].CityerUID = StringUtils.ToLong(CurrentData.Uid);
            mInfoWindow.CloseViewAndRefreshPanel();
          });
    }

    private void CanclePosition()
    {
      GameNetBase.getNet<SociatySystemNet>()
        .CancleSociatyCityer(
          mCitydata.config.id.ToString(),
          () =>
          {
            // Cancelling clears the town record to an empty name and a UID of 0.
            MapTownModel.Instance.TownDataS[mCitydata.SID].cityer = "";
            MapTownModel.Instance.TownDataS[mCitydata.SID].CityerUID = 0;
            mInfoWindow.CloseViewAndRefreshPanel();
          });
    }
  }
}
