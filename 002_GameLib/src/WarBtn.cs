/*
 * Shows one action button for a formation in the war info window, choosing its visibility, icon
 * and label from its button type and the formation's state. OnAwake wires the icon, the label and
 * the click handler, so it must run before Init. Init stores whether a message queue exists, then
 * IsShow decides whether the button appears; only a shown button gets its icon and label
 * refreshed. A click forwards the button type to WarInfoWindow.View.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
namespace GameLib
{
    public class WarBtn : MonoSwitch
    {
        private AorImage m_BtnIcon;
        private AorText m_BtnText;
        private AorButton m_Btn;
        /// <summary>
        /// Button kind set from outside, read through Type; it drives visibility, icon, label and
        /// the value sent on click.
        /// </summary>
        public WarBtnTypeEnum m_Type;
        /// <summary>
        /// Set by Init before IsShow runs, because IsShow reads it to pick the fallback to Idle.
        /// </summary>
        private bool m_IsHaveMSGQueue;
        public WarBtnTypeEnum Type
        {
            set
            {
                this.m_Type = value;
            }
            get
            {
                return this.m_Type;
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();
            this.m_BtnIcon = base.transform.Find("icon").GetComponent<AorImage>();
            this.m_BtnText = base.transform.Find("Text").GetComponent<AorText>();
            this.m_Btn = base.GetComponent<AorButton>();
            // The listener is added once per Awake, so each click calls BtnClickEvent once.
            this.m_Btn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnClickEvent));
        }
        public void Init(FormationState state, bool isHaveMSGQueue)
        {
            this.m_IsHaveMSGQueue = isHaveMSGQueue;
            // A hidden button skips RefreshUI, so its icon and label keep whatever they showed
            // before.
            if (this.IsShow(state))
            {
                base.gameObject.SetActive(true);
                this.RefreshUI();
            }
            else
            {
                base.gameObject.SetActive(false);
            }
        }
        private bool IsShow(FormationState state)
        {
            bool isShow = false;
            // Without a message queue, these away states fall back to the Idle set. For example, a
            // March button of type Speed then shows only if its type is Change, OneKeyForce or
            // ZhuFang. TransPort and Garrison are not in this list and keep their own rules. The
            // recursion stops after one step because Idle is not in the list.
            if (!this.m_IsHaveMSGQueue && (state == FormationState.March_GoBack || state == FormationState.March || state == FormationState.JiJieXingJunZhong || state == FormationState.HelpDefense || state == FormationState.Mapcity_Defense || state == FormationState.Collect || state == FormationState.Patrol || state == FormationState.MapBuidingDefense || state == FormationState.JiJieDengDai || state == FormationState.JiJieDaGuai))
            {
                return this.IsShow(FormationState.Idle);
            }
            switch (state)
            {
            case FormationState.Garrison:
                isShow = (this.Type == WarBtnTypeEnum.CheFang || this.Type == WarBtnTypeEnum.Goto);
                break;
            case FormationState.Idle:
                isShow = (this.Type == WarBtnTypeEnum.Change || this.Type == WarBtnTypeEnum.OneKeyForce || this.Type == WarBtnTypeEnum.ZhuFang);
                break;
            case FormationState.March_GoBack:
            case FormationState.JiJieDaGuai:
                isShow = (this.Type == WarBtnTypeEnum.Speed || this.Type == WarBtnTypeEnum.Goto);
                break;
            case FormationState.March:
            case FormationState.JiJieXingJunZhong:
            case FormationState.TransPort:
                isShow = (this.Type == WarBtnTypeEnum.Speed || this.Type == WarBtnTypeEnum.Back || this.Type == WarBtnTypeEnum.Goto);
                break;
            case FormationState.HelpDefense:
            case FormationState.Collect:
            case FormationState.Mapcity_Defense:
            case FormationState.MapBuidingDefense:
            case FormationState.Patrol:
            case FormationState.JiJieDengDai:
                isShow = (this.Type == WarBtnTypeEnum.Back || this.Type == WarBtnTypeEnum.Goto);
                break;
            // Any state not listed above shows every button type.
            default:
                isShow = true;
                break;
            }
            return isShow;
        }
        private void RefreshUI()
        {
            this.m_BtnIcon.LoadImage("Atlas/WarInfoWindowAtlas/RGB/WarInfoWindowAtlas_RGB", this.GetBtnIconName(this.m_Type), null, "");
            this.m_BtnText.text = this.GetBtnLabelText(this.m_Type);
        }
        private string GetBtnIconName(WarBtnTypeEnum warType)
        {
            // Types not matched below keep this default, the same icon as Change.
            string result = "btn_team_thechanges";
            switch (warType)
            {
            case WarBtnTypeEnum.Goto:
                result = "btn_team_goto";
                break;
            case WarBtnTypeEnum.Speed:
                result = "btn_team_speedup";
                break;
            case WarBtnTypeEnum.Back:
                result = "btn_team_back";
                break;
            case WarBtnTypeEnum.Change:
                result = "btn_team_thechanges";
                break;
            case WarBtnTypeEnum.OneKeyForce:
                result = "btn_team_pairings";
                break;
            case WarBtnTypeEnum.ZhuFang:
                result = "btn_team_garrison";
                break;
            // CheFang shares the Back icon but has its own label key.
            case WarBtnTypeEnum.CheFang:
                result = "btn_team_back";
                break;
            }
            return result;
        }
        private string GetBtnLabelText(WarBtnTypeEnum warType)
        {
            // Unmatched types fall back to the Change label key.
            string key = "WarInfoWindow_05";
            switch (warType)
            {
            case WarBtnTypeEnum.Goto:
                key = "WarInfoWindow_02";
                break;
            case WarBtnTypeEnum.Speed:
                key = "WarInfoWindow_03";
                break;
            case WarBtnTypeEnum.Back:
                key = "WarInfoWindow_04";
                break;
            case WarBtnTypeEnum.Change:
                key = "WarInfoWindow_05";
                break;
            case WarBtnTypeEnum.OneKeyForce:
                key = "WarInfoWindow_06";
                break;
            case WarBtnTypeEnum.ZhuFang:
                key = "WarInfoWindow_07";
                break;
            case WarBtnTypeEnum.CheFang:
                key = "WarInfoWindow_08";
                break;
            }
            return Lang.get(key, new object[0]);
        }
        private void BtnClickEvent()
        {
            // With no open window the click is dropped.
            if (WarInfoWindow.View != null)
            {
                WarInfoWindow.View.WarBtnClickEvent(this.Type);
            }
        }
    }
}
