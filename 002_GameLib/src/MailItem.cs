/*
 * Displays one mail entry in a mail list and opens the matching reader window when the entry is
 * clicked. InitView binds child widgets by path and fills them from a MailData, and it can run
 * again on the same item. Items stay in sync through global events: the checkbox button broadcasts
 * SelectedMail, reading broadcasts ReadMail, and each item reacts only when the event's MailData
 * equals (==) its own m_currentMailData. That field stays null until InitView runs, so an item
 * that was never initialised ignores events carrying a MailData. Subscriptions are added in
 * OnAwake and removed in OnDestroy.
 */
using System;
using UnityEngine;
using HonorFore.App;
using HonorFore.View;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    public class MailItem : MonoSwitch
    {
        private AorImage m_Result;
        private AorImage m_iconExtra;
        private GameObject m_back;
        private GameObject m_back1;
        private Text m_theme;
        private Text m_content;
        private Text m_senderName;
        private Text m_sendTime;
        private GameObject m_hook;
        /// <summary>
        /// Checkbox state for this entry; flipped by hookBtn and overwritten by SelectedMail
        /// broadcasts and by the selected argument of InitView.
        /// </summary>
        private bool m_selected;
        /// <summary>
        /// The mail this item shows; every event handler compares the incoming MailData against it
        /// to decide whether the event concerns this item.
        /// </summary>
        private MailData m_currentMailData;
        private AorButton m_hookBtn;
        private Transform m_Transform;

        /// <summary>
        /// Registers the four global mail handlers; OnDestroy removes each one again using the same
        /// delegate.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            Main.Inst.GlobalEvent.AddEvent(eName.SelectedMail, SelectedMail);
            Main.Inst.GlobalEvent.AddEvent(eName.DeletMail, DeletMail);
            Main.Inst.GlobalEvent.AddEvent(eName.GetAttachment, GetAttachment);
            Main.Inst.GlobalEvent.AddEvent(eName.ReadMail, ReadMail);
        }

        /// <summary>
        /// Looks up child widgets by fixed path names, so renaming nodes in the prefab makes these
        /// Find calls fail with a null reference. The list owner calls this method, and ReadMail
        /// calls it again after the mail has been read.
        /// </summary>
        public void InitView(MailData mailData, bool selected)
        {
            m_currentMailData = mailData;
            m_Transform = transform;
            m_hook = m_Transform.Find("hookBack/hook").gameObject;
            m_hookBtn = m_Transform.Find("hookBack").GetComponent<AorButton>();
            m_Result = m_Transform.Find("Result").GetComponent<AorImage>();
            m_iconExtra = m_Transform.Find("IconExtra").GetComponent<AorImage>();

            m_back = m_Transform.Find("bg").gameObject;
            m_back1 = m_Transform.Find("bg/bg1").gameObject;

            m_theme = m_Transform.Find("Root/Theme/Text").GetComponent<Text>();
            m_content = m_Transform.Find("Root/Content/Text").GetComponent<Text>();
            m_senderName = m_Transform.Find("SenderName").GetComponent<Text>();
            m_sendTime = m_Transform.Find("SendTime").GetComponent<Text>();
            UIUtils.JustAddOneButtonEvent(m_hookBtn, hookBtn);

            // The attachment icon appears only while the attachment is still untaken.
            m_iconExtra.gameObject.SetActive(mailData.AttachmentState == MailAttachmentState.UnTake);
            m_content.text = mailData.GetMailTitle(false);
            var _SenderName = mailData.SenderName;
            // The sender position is appended in parentheses, and the whole name is coloured
            // green, only when a position exists. For example, name A with position B becomes
            // "A(B)" in green, while an empty position leaves plain "A".
            if (!string.IsNullOrEmpty(mailData.SenderPos))
            {
                _SenderName += "(" + mailData.SenderPos + ")";
                _SenderName = ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Green, _SenderName);
            }
            m_senderName.text = _SenderName;
            m_sendTime.text = TimeUtils.GetTimeFormat(mailData.StartTime);

            m_selected = selected;
            m_hook.SetActive(m_selected);
            // The extra background layer marks unread mail; after reading, ReadMail reruns this
            // method and the layer turns off.
            m_back1.SetActive(mailData.State == MailState.UnRead);
            // A Result of -1 hides the result image; any other value shows it.
            m_Result.gameObject.SetActive(!m_currentMailData.Result.Equals(-1));
            // The sprite is loaded only for system mail or mail from the DarkSoulEnd source:
            // Result 0 picks "meishuzi2", and any other value picks "meishuzi1".
            if (m_currentMailData.MailType == MailType.System || m_currentMailData.SourceType == MailSourceType.DarkSoulEnd)
            {
                m_Result.LoadImage("Atlas/MailView/RGBA/MailView_RGBA", m_currentMailData.Result == 0 ? "meishuzi2" : "meishuzi1", null);
            }
            // Clicking anywhere on the entry's own button reads the mail.
            var btn = transform.GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(btn, OnRead);
        }

        /// <summary>
        /// Asks MailModel to mark the mail read, and everything else waits for its callback. Inside
        /// the callback the sound plays, ReadMail is broadcast so matching items redraw, and a
        /// window is chosen by mail type and then battle type. Mail types other than BattleReport,
        /// System and Normal open no window.
        /// </summary>
        public void OnRead()
        {
            MailModel.Instance.Read(m_currentMailData, () =>
            {
                GameAudioManager.Inst.PlayAudioByID(4L);
                Main.Inst.GlobalEvent.DispatchEvent(eName.ReadMail, m_currentMailData);
                switch (m_currentMailData.MailType)
                {
                    case MailType.BattleReport:
                        switch (m_currentMailData.m_battleType)
                        {
                            // These two types open the team report window in single mode with the
                            // final flag true; the block below makes the same call with false.
                            case GameBattleType.TeamCrystalReport:
                            case GameBattleType.AttackDarkSoulArmy:
                                m_currentMailData.m_BattleReportData.InitBattleData(m_currentMailData);
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Sync, m_currentMailData, TeamReportType.Once, "", m_currentMailData.m_BattleReportData.GeneralReport.TeamBType, true);

                                break;
                            case GameBattleType.AttackWildMonster://消耗体力的PVE
                            case GameBattleType.AttackResourceMonster://免体力的
                            case GameBattleType.AttackPlayer:   //攻打玩家
                            case GameBattleType.PlayerDefense:  //玩家防守
                            case GameBattleType.AttackResourcePlayer:   //攻打玩家
                            case GameBattleType.ResourcePlayerDefense://{资源点玩家防守失败}
                            case GameBattleType.AllyDefense: //{联盟防守失败}
                            case GameBattleType.AttackCityMonster://攻打新手村
                            case GameBattleType.AttackCityPlayer://攻打故乡 { 攻击者ID,本次冲击力}
                            case GameBattleType.CityPlayerDefense://城镇防御失败 {防御方ID,攻击方ID,本次冲击力}
                            case GameBattleType.NpcAttackCityPlayer://npc攻打故乡胜利或失败
                            case GameBattleType.AttackCityWall://攻击城墙
                            case GameBattleType.AttackPlayerAlly://攻击玩家联盟
                            case GameBattleType.CityPlayerPointDefense://城镇建筑防御失败
                            case GameBattleType.AttackBuildingPlayer://攻击建筑
                            case GameBattleType.BuildingPlayerDefence://建筑防御失败
                            case GameBattleType.AttackBuildingValue://攻击威望值
                            case GameBattleType.AttackNanman:
                                m_currentMailData.m_BattleReportData.InitBattleData(m_currentMailData);
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Sync, m_currentMailData, TeamReportType.Once, "", m_currentMailData.m_BattleReportData.GeneralReport.TeamBType, false);
                                break;
                            // Uses the multi-report data, the multi mode and a named point key
                            // instead of the general report.
                            case GameBattleType.MagicDragonHoleArmy:
                                m_currentMailData.m_BattleReportData.InitBattleData(m_currentMailData);
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Sync, m_currentMailData, TeamReportType.Multiy, "MagicDragonHole_Fight_Point", m_currentMailData.m_BattleReportData.multiReport.TeamBType, true);
                                break;
                            // Any other battle type opens the plain battle report window without
                            // calling InitBattleData first.
                            default:
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportWindow, ELoadType.Sync, m_currentMailData);
                                break;
                        }
                        break;
                    case MailType.System:
                    case MailType.Normal:
                        //召唤师战斗的邮件处理
                        if(m_currentMailData.m_battleType == GameBattleType.AtkCityAwardReport)
                        {
                            m_currentMailData.m_BattleReportData.InitBattleData(m_currentMailData);
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportWindow, ELoadType.Sync, m_currentMailData);
                            // Returning here skips the DarkSoulEnd / ReadMailWindow choice below.
                            return;
                        }
                        // Mail from the DarkSoulEnd source gets its own reader window; all other
                        // system and normal mail use the general one.
                        if (m_currentMailData.SourceType == MailSourceType.DarkSoulEnd)
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMail_DarkSoulAtkWindow, ELoadType.Sync, m_currentMailData, null);
                        }
                        else
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailWindow, ELoadType.Sync, m_currentMailData, null);
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Flips the checkbox and broadcasts the new state. The checkmark itself is drawn when this
        /// item's own SelectedMail handler receives the broadcast.
        /// </summary>
        private void hookBtn()
        {
            m_selected = !m_selected;
            Main.Inst.GlobalEvent.DispatchEvent(eName.SelectedMail, m_currentMailData, m_selected);
            GameAudioManager.Inst.PlayAudioByID(113L);
        }

        /// <summary>
        /// args[0] is the MailData, and args[1] must be a boxed bool because the cast unboxes it
        /// directly. Items whose data differs ignore the event.
        /// </summary>
        private void SelectedMail(params object[] args)
        {
            var _MailData = args[0] as MailData;
            if (_MailData == m_currentMailData)
            {
                m_selected = (bool)args[1];
                m_hook.SetActive(m_selected);
            }
        }

        private void DeletMail(params object[] args)
        {
        }

        /// <summary>
        /// Rebuilds the view when this item's mail was read, passing the current selection so the
        /// checkmark survives the rebuild.
        /// </summary>
        private void ReadMail(params object[] args)
        {
            var _MailData = args[0] as MailData;
            if (_MailData == m_currentMailData)
            {
                InitView(_MailData, m_selected);
            }
        }

        /// <summary>
        /// Refreshes only the attachment icon, using the attachment state on the stored MailData.
        /// </summary>
        private void GetAttachment(params object[] args)
        {
            var _MailData = args[0] as MailData;
            if (_MailData == m_currentMailData)
            {
                m_iconExtra.gameObject.SetActive(m_currentMailData.AttachmentState == MailAttachmentState.UnTake);
            }
        }

        /// <summary>
        /// Unregisters the same four handlers added in OnAwake, so the global event hub keeps no
        /// delegates pointing at a destroyed item.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.SelectedMail, SelectedMail);
            Main.Inst.GlobalEvent.RemoveEvent(eName.DeletMail, DeletMail);
            Main.Inst.GlobalEvent.RemoveEvent(eName.GetAttachment, GetAttachment);
            Main.Inst.GlobalEvent.RemoveEvent(eName.ReadMail, ReadMail);
        }
    }
}
