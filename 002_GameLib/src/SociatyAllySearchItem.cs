/*
 * Fills one row of an alliance search result list and wires up its invite button. OnAwake caches
 * the child widgets by path. InitData stores the caller's callback, registers a click handler that
 * runs several checks before it sends an invite, and writes the society's name, stage icon, level,
 * power and president into the row. When the server accepts the invite, the entry is removed from
 * SociatyAllyModel.SearchDataList and the stored callback runs so the owner can rebuild its list.
 */
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
  public class SociatyAllySearchItem : MonoSwitch
  {
    private AorText name;
    private AorImage mStage;
    private AorText level;
    private AorText power;
    private AorText President;
    private AorButton Btn;
    private Transform trs;
    /// <summary>
    /// Runs only inside the server's success callback for an invite, and is null-checked before the
    /// call.
    /// </summary>
    private CallBack mCall;

    public override void OnAwake()
    {
      base.OnAwake();
      trs = transform;
      name = trs.Find("name").GetComponent<AorText>();
      mStage = trs.Find("Stage").GetComponent<AorImage>();
      level = trs.Find("Stage/level").GetComponent<AorText>();
      power = trs.Find("Power").GetComponent<AorText>();
      President = trs.Find("President").GetComponent<AorText>();
      Btn = trs.Find("BtnAgree").GetComponent<AorButton>();
    }

    public void InitData(SociatySearchData _data, CallBack call)
    {
      mCall = call;

      // The checks run in this order: the player already has an ally name, the entry's State
      // equals 1, then the cooldown. A failing check shows a float tip and returns before any
      // network call.
      UIUtils.JustAddOneButtonEvent(Btn, () =>
      {
        if (SociatyAllyModel.Instance.AllyData != null &&
            !string.IsNullOrEmpty(SociatyAllyModel.Instance.AllyData.Name))
        {
          PopViewManager.Instance.ShowFloatView(Lang.get("SociatyAlly_SeedInviteHaveTip"), .5f);
          return;
        }

        //同盟是否在审批中
        if (_data.State == 1)
        {
          PopViewManager.Instance.ShowFloatView(Lang.get("SociatyAlly_SeedInviteHaveTip"), .5f);
          return;
        }

        // The cooldown test compares the current seconds minus State against global config entry
        // 63. For example, if the config value is 3600 and the difference is 1200, then 1200 <
        // 3600, so the wait tip is shown and no invite is sent.
        if (HonorCore.Time.TimeKit.GetSecondTime() - _data.State <
            StringUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(63).value))
        {
          PopViewManager.Instance.ShowFloatView(Lang.get("SociatyAlly_AllyTimeDown"), .5f);
          return;
        }

        GameNetBase.getNet<SociatySystemNet>().SeedSociatyAllyInvite(_data.Uid.ToString(), () =>
        {
          PopViewManager.Instance.ShowFloatView(Lang.get("SociatyAlly_SeedInviteTip"), .5f);
          SociatyAllyModel.Instance.SearchDataList.Remove(_data);
          if (mCall != null)
          {
            mCall();
          }
        });
      });

      name.text = _data.SociatyName;
      // The sprite name is built by appending the advance level, so level 3 loads "icon_Stage3".
      mStage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB",
        "icon_Stage" + _data.SociatyAdvanceLv);
      level.text = Lang.get("Common_Level_4", _data.SociatyLevel);
      power.text = _data.SociatyPower.ToString();
      President.text = _data.SociatyPresidentName;
    }
  }
}
