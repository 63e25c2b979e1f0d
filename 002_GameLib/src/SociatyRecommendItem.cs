/*
 * Fills one row of the join-alliance list with an alliance's name, stage icon, level, country and
 * member count. The row also offers apply, cancel-apply and notice buttons. InitView clears and
 * hides the apply and cancel buttons, then shows and wires one of them, depending on whether the
 * player has already applied to this alliance. Applying or cancelling updates RecommendUidList in
 * SociatySystemModel and asks the owning JoinSociatyWindow to refresh its list. The notice button
 * fetches the alliance's details and opens the alliance info window.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class SociatyRecommendItem : HonorFore.App.MonoSwitch
    {
        #region UI组件

        Text m_name;
        Text m_level;
        Text m_memberCount;
        AorImage m_image;
        AorButton m_BtnApply;
        AorButton m_BtnCancleApply;
        AorImage mBtnIcon;
        AorButton m_BtnNotice;
        AorImage mStage;
        AorImage mCountry;
        #endregion

        /// <summary>
        /// 当前数据
        /// </summary>
        public SociatyData CurrentData;
        /// <summary>
        /// 入会窗口实例
        /// </summary>
        JoinSociatyWindow m_JoinSociatyWindow;
        /// <summary>
        /// 自身transform
        /// </summary>
        Transform m_Transform;

        public override void OnAwake()
        {
            base.OnAwake();
        }

        public void InitView(SociatyData data, JoinSociatyWindow joinSociatyWindow)
        {
            CurrentData = data;
            m_JoinSociatyWindow = joinSociatyWindow;
            m_Transform = transform;
            m_name = m_Transform.Find("name").GetComponent<Text>();
            m_level = m_Transform.Find("level").GetComponent<Text>();
            m_image = m_Transform.Find("Country").GetComponent<AorImage>();
            m_memberCount = m_Transform.Find("memberCount").GetComponent<Text>();
            m_BtnApply = m_Transform.Find("BtnApply").GetComponent<AorButton>();
            m_BtnCancleApply = m_Transform.Find("BtnCancleApply").GetComponent<AorButton>();

            mBtnIcon = m_Transform.Find("BtnApply").GetComponent<AorImage>();
            m_BtnNotice = m_Transform.Find("BtnNotice").GetComponent<AorButton>();
            mStage = m_Transform.Find("StageImage").GetComponent<AorImage>();
            mCountry = m_Transform.Find("Country").GetComponent<AorImage>();

            // Shows the short name in brackets before the full name, e.g. "[ABC]Wolves".
            m_name.text = "[" + CurrentData.NameSX + "]" + CurrentData.Name;

            // The sprite name is built from the stage number, so stage 3 loads "icon_Stage3" from
            // the alliance atlas.
            mStage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB",
                "icon_Stage" + CurrentData.CurSociatyStage);

            m_level.text = Lang.get("Common_Level_4", CurrentData.Level);
            CountryModel.Inst.LoadCountry(mCountry, CurrentData.Country);
            // Reads as current over maximum, e.g. "12/30".
            m_memberCount.text = CurrentData.memberCount + "/" +
                               CurrentData.MaxMemberCount;

            // Clearing and hiding both buttons first means a repeat InitView leaves only the
            // button and listener that match the current state.
            m_BtnApply.onClick.RemoveAllListeners();
            m_BtnCancleApply.onClick.RemoveAllListeners();
            m_BtnApply.gameObject.SetActive(false);
            m_BtnCancleApply.gameObject.SetActive(false);

            bool isApplied = SociatySystemModel.Inst.HasAppliedSociaty(CurrentData.Uid);
            if (isApplied)
            {
                m_BtnCancleApply.gameObject.SetActive(true);
                m_BtnCancleApply.onClick.AddListener(() =>
                {
                    GameNetBase.getNet<SociatySystemNet>().CancelApplay(CurrentData.Uid,
                        new CallBack(() =>
                        {
                            // After the server confirms, the uid is dropped from the local list
                            // and the join window refreshes.
                            SociatySystemModel.Inst.RecommendUidList.Remove(CurrentData.Uid);
                            m_JoinSociatyWindow.RefreshListPanel();
                        }));
                });
            }
            else
            {
                m_BtnApply.gameObject.SetActive(true);
                m_BtnApply.onClick.AddListener(() =>
                {
                    // The level gate applies only when the alliance has an apply limit. Needing
                    // level 20 blocks a level-15 player, while a player at exactly 20 may apply.
                    if (CurrentData.HasApplyLimit && CurrentData.NeedLordLevel > PlayerModel.Inst.Lv)
                    {
                        PopViewManager.Instance.ShowFloatView(
                            Lang.get("JoinSociatyWindow_8", CurrentData.NeedLordLevel), 0.5f, 0, false);
                        return;
                    }
                    GameNetBase.getNet<SociatySystemNet>().Applay(CurrentData.Uid,
                        new CallBack(() =>
                        {
                            // The uid is added locally only after the server accepts the
                            // application.
                            SociatySystemModel.Inst.RecommendUidList.Add(CurrentData.Uid);
                            m_JoinSociatyWindow.RefreshListPanel();
                        }));
                });
            }
            // Same details flow as in the ranking window: the reply is parsed into a new
            // SociatyData and shown in ArmyGroupInfoWindow.
            m_BtnNotice.onClick.RemoveAllListeners();
            m_BtnNotice.onClick.AddListener(() =>
            {
                GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(CurrentData.Uid,
                    new CallBack<ErlArray>(
                        erlArray =>
                        {
                            SociatyData _SociatyData = new SociatyData(true);
                            _SociatyData.ParseOtherData(erlArray);
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmyGroupInfoWindow,
                                ELoadType.Default, _SociatyData);
                        }));
            });
        }
    }
}
