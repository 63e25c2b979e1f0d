/*
 * Renders one chat message row and handles taps on it. Assigning Data stores the message and runs
 * RefreshUI, which shows the system, other-player or own-player subtree according to the data's
 * flags. It then fills that subtree with text or a voice bubble, plus the sender's head, name, VIP
 * digits and send time. Taps on content, links, heads and the translate button lead into
 * OnContentClick or OnJumpClick, which play audio, open reports, jump on the map, or fetch a team
 * and open the formation window. The fetched team is kept in m_TeamInfo for the later join
 * callbacks, and audio start and end handlers are subscribed per tap and dropped on refresh and
 * destroy.
 */
using HonorCore.Misc;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;
namespace GameLib
{
    public class ChatInfoItem : HonorFore.App.MonoSwitch
    {
        private Transform _cacheTrans;

        GameObject m_SystemPanel;
        AorTextIncSprites m_SystemContent;
        AorButton m_SystemContentBtn;


        GameObject m_OtherPanel;
        RoleItem m_OtherHead;
        AorText m_OtherName;
        GameObject m_OtherVIPPoint;
        AorImage m_OtherVIP;
        AorImage m_OtherVIP1;
        AorText m_OtherSendTime;

        AorTextIncSprites m_OtherContent;
        AorButton m_TranslateBtn;

        AorButton m_OtherHeadBtn;
        GameObject m_OtherOriginalPanel;

        GameObject m_OtherVoicePanel;
        AorText m_OtherVoiceTime;
        AorButton m_OtherContentBtn;
        GameObject m_OtherVoiceRed;
        GameObject m_OtherVoiceAnima;
        GameObject m_OtherVoiceIcon;

        GameObject m_MyPanel;

        RoleItem m_MyHead;
        AorText m_MyName;
        GameObject m_MyVIPPoint;
        AorImage m_MyVIP;
        AorImage m_MyVIP1;
        AorText m_MySendTime;
        AorTextIncSprites m_MyContent;
        AorButton m_MyHeadBtn;
        GameObject m_MyOriginalPanel;

        GameObject m_MyVoicePanel;
        AorText m_MyVoiceTime;
        AorButton m_MyContentBtn;
        GameObject m_MyVoiceRed;
        GameObject m_MyVoiceAnima;
        GameObject m_MyVoiceIcon;

        /// <summary>
        /// Cleared by every RefreshUI so a flag left from an earlier message cannot swallow the
        /// first tap on new data.
        /// </summary>
        bool m_IsJump = false;

        /// <summary>
        /// Per-row choice between translated and original text for other players' messages; it
        /// starts from the saved auto-translate setting (true only when that setting is 1) and
        /// flips with the translate button.
        /// </summary>
        bool m_IsTranslate;

        ChatBaseData m_Data;

        /// <summary>
        /// Every assignment, even of the same object, redraws the row, so it must happen after
        /// OnAwake has resolved the child objects that RefreshUI uses.
        /// </summary>
        public ChatBaseData Data
        {
            get { return m_Data; }
            set
            {
                m_Data = value;
                RefreshUI();
            }
        }

        /// <summary>
        /// Resolves every widget by a fixed child path; Unity's Transform.Find returns null for a
        /// missing path, so a renamed child makes the following GetComponent or gameObject access
        /// throw here.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_SystemPanel = transform.Find("systemPanel").gameObject;
            m_SystemContent = transform.Find("systemPanel/value").GetComponent<AorTextIncSprites>();
            m_SystemContent.alignment = TextAnchor.MiddleLeft;
            m_SystemContentBtn = m_SystemContent.GetComponent<AorButton>();
            m_SystemContentBtn.onClick.AddListener(OnSystemContentEvent);
            m_SystemContent.onHrefClick.AddListener(OnJumpClick);

            _cacheTrans = this.transform;


            m_OtherPanel = _cacheTrans.Find("otherPanel").gameObject;
            m_OtherHead = _cacheTrans.Find("otherPanel/itemPanel/RoleItemBase").GetComponent<RoleItem>();
            m_OtherHeadBtn = m_OtherHead.GetComponent<AorButton>();
            m_OtherHeadBtn.onClick.AddListener(OnOtherHeadEvent);
            Transform otherInfoTrans = _cacheTrans.Find("otherPanel/infoPanel");
            m_OtherName = otherInfoTrans.Find("userInfoPoint/name").GetComponent<AorText>();
            m_OtherVIPPoint = otherInfoTrans.Find("userInfoPoint/vip").gameObject;
            m_OtherVIP = otherInfoTrans.Find("userInfoPoint/vip/value").GetComponent<AorImage>();
            m_OtherVIP1 = otherInfoTrans.Find("userInfoPoint/vip/value1").GetComponent<AorImage>();
            m_OtherSendTime = otherInfoTrans.Find("userInfoPoint/time/value").GetComponent<AorText>();

            m_OtherContent = otherInfoTrans.Find("content/originalPanel/value").GetComponent<AorTextIncSprites>();
            m_OtherContent.alignment = TextAnchor.MiddleLeft;
            m_TranslateBtn = otherInfoTrans.Find("content/originalPanel/translateBtn").GetComponent<AorButton>();
            m_TranslateBtn.onClick.AddListener(OnTranslateClickEvent);
            m_OtherContent.onHrefClick.AddListener(OnJumpClick);

            Transform otherContentTrans = otherInfoTrans.Find("content");
            m_OtherOriginalPanel = otherContentTrans.Find("originalPanel").gameObject;

            m_OtherVoicePanel = otherContentTrans.Find("voicePanel").gameObject;
            m_OtherVoiceTime = otherContentTrans.Find("voicePanel/bg/time").GetComponent<AorText>();
            m_OtherContentBtn = m_OtherContent.GetComponent<AorButton>();
            m_OtherContentBtn.onClick.AddListener(OnOtherContentEvent);
            m_OtherVoiceRed = otherContentTrans.Find("voicePanel/bg/redPoint").gameObject;
            m_OtherVoiceAnima = otherContentTrans.Find("voicePanel/bg/iconAnim").gameObject;
            m_OtherVoiceIcon = otherContentTrans.Find("voicePanel/bg/icon").gameObject;

            m_MyPanel = _cacheTrans.Find("myPanel").gameObject;

            m_MyHead = _cacheTrans.Find("myPanel/itemPanel/RoleItemBase").GetComponent<RoleItem>();
            m_MyHeadBtn = m_MyHead.GetComponent<AorButton>();
            m_MyHeadBtn.onClick.AddListener(OnMyHeadEvent);
            Transform myInfoTrans = _cacheTrans.Find("myPanel/infoPanel");
            m_MyName = myInfoTrans.Find("userInfoPoint/name").GetComponent<AorText>();
            m_MyVIPPoint = myInfoTrans.Find("userInfoPoint/vip").gameObject;
            m_MyVIP = myInfoTrans.Find("userInfoPoint/vip/value").GetComponent<AorImage>();
            m_MyVIP1 = myInfoTrans.Find("userInfoPoint/vip/value1").GetComponent<AorImage>();
            m_MySendTime = myInfoTrans.Find("userInfoPoint/time/value").GetComponent<AorText>();

            m_MyContent = myInfoTrans.Find("content/originalPanel/value").GetComponent<AorTextIncSprites>();
            m_MyContent.alignment = TextAnchor.MiddleLeft;
            m_MyContent.onHrefClick.AddListener(OnJumpClick);

            Transform myContentTrans = myInfoTrans.Find("content");
            m_MyOriginalPanel = myContentTrans.Find("originalPanel").gameObject;

            m_MyVoicePanel = myContentTrans.Find("voicePanel").gameObject;
            m_MyVoiceTime = myContentTrans.Find("voicePanel/bg/time").GetComponent<AorText>();
            m_MyContentBtn = m_MyContent.GetComponent<AorButton>();
            m_MyContentBtn.onClick.AddListener(OnMyContentEvent);
            m_MyVoiceRed = myContentTrans.Find("voicePanel/bg/redPoint").gameObject;
            m_MyVoiceAnima = myContentTrans.Find("voicePanel/bg/iconAnim").gameObject;
            m_MyVoiceIcon = myContentTrans.Find("voicePanel/bg/icon").gameObject;

            // Read once per row at wake-up, so changing the saved setting later does not affect
            // rows that already exist.
            m_IsTranslate = PlayerPrefsManager.Instance.GetAutoTranslate() == 1;

            // Stays subscribed for the row's whole life and is removed only in OnDestroy.
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.Translate, OnTranlateGlobalEvent);
        }

        /// <summary>
        /// Also drops the audio handlers that OnContentClick may have left subscribed if playback
        /// never raised its start or end event.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.Translate, OnTranlateGlobalEvent);

            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerStart, ShowAudioPlayerEffect);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerEnd, StopAudioPlayerEffect);
        }

        /// <summary>
        /// The audio handlers are removed first so a row given new data stops reacting to playback
        /// started from its earlier message. The subtree is then chosen by activeSelf, so RefreshMe
        /// runs whenever neither IsGM nor IsOther is set.
        /// </summary>
        void RefreshUI()
        {
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerStart, ShowAudioPlayerEffect);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerEnd, StopAudioPlayerEffect);

            m_IsJump = false;
            m_SystemPanel.SetActive(m_Data.IsGM);
            m_OtherPanel.SetActive(m_Data.IsOther);
            m_MyPanel.SetActive(m_Data.IsMe);

            if (m_SystemPanel.activeSelf)
            {
                RefreshSystem();
            }
            else if (m_OtherPanel.activeSelf)
            {
                RefreshOther();
            }
            else
            {
                RefreshMe();
            }
        }
        void RefreshSystem()
        {
            // A localized prefix followed by the message content tinted blue; system rows have no
            // head, name or time.
            m_SystemContent.text = Lang.get("chat_03") + ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Blue, m_Data.Content);
        }
        private TeamInfo m_TeamInfo;
        /// <summary>
        /// The translate button shows only for content that can be translated. Voice messages show
        /// the red dot until IsLook is set, and the length is followed by a double-quote character,
        /// so an AudioLength of 12 reads 12".
        /// </summary>
        void RefreshOther()
        {
            UserInfoUIShow(true);
            m_TranslateBtn.gameObject.SetActive(m_Data.IsCanTranlateContent);
            if (m_Data.Type == ChatMsgType.Text)
            {
                m_OtherOriginalPanel.SetActive(true);
                m_OtherVoicePanel.SetActive(false);
                m_OtherContent.text = "";
                // With translation on but no translated text yet, "......" is shown and a
                // translation is requested. OnTranlateGlobalEvent later reruns this method to read
                // TranlateContent again.
                if (m_IsTranslate && m_Data.IsCanTranlateContent)
                {
                    m_OtherContent.text = string.IsNullOrEmpty(m_Data.TranlateContent) ? "......" : m_Data.TranlateContent;
                    if (string.IsNullOrEmpty(m_Data.TranlateContent))
                    {
                        ChatModel.Instance.TranslateContent(m_Data);
                    }
                }
                else
                {
                    m_OtherContent.text = m_Data.Content;
                }
            }
            else
            {
                m_OtherOriginalPanel.SetActive(false);
                m_OtherVoicePanel.SetActive(true);
                m_OtherVoiceIcon.SetActive(true);
                m_OtherVoiceAnima.SetActive(false);
                m_OtherVoiceRed.SetActive(!m_Data.IsLook);
                m_OtherVoiceTime.text = string.Format("{0}{1}", m_Data.AudioLength, '"');
            }
        }
        /// <summary>
        /// Own messages are never translated and never show the unheard red dot.
        /// </summary>
        void RefreshMe()
        {
            UserInfoUIShow(false);
            if (m_Data.Type == ChatMsgType.Text)
            {
                m_MyOriginalPanel.SetActive(true);
                m_MyVoicePanel.SetActive(false);

                m_MyContent.text = m_Data.Content;
            }
            else
            {
                m_MyOriginalPanel.SetActive(false);
                m_MyVoicePanel.SetActive(true);
                m_MyVoiceIcon.SetActive(true);
                m_MyVoiceAnima.SetActive(false);
                m_MyVoiceRed.SetActive(false);
                m_MyVoiceTime.text = string.Format("{0}{1}", m_Data.AudioLength, '"');
            }
        }

        /// <summary>
        /// isOhter picks which of the two widget sets is filled; both sets share the same layout,
        /// so one method serves both panels.
        /// </summary>
        void UserInfoUIShow(bool isOhter)
        {
            RoleItem head = isOhter ? m_OtherHead : m_MyHead;
            UserIconConfig config = UserIconModel.Inst.GetConfig(m_Data.UserInfo.Style);
            head.SetData(9, UserIconModel.Inst.GetBigIcon(config.id));
            string name = ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Blue, m_Data.UserInfo.Name);
            // In the Legion channel, a green suffix appears only when the sender is the legion's
            // leader. The Union channel gets no suffix. Every other channel appends the sender's
            // union short name when the sender has one.
            if (m_Data.Channel == ChatChannel.Legion)
            {
                if (SociatySystemModel.Inst.MySociatyData.IsLegatus(m_Data.UserInfo.Uid))  //别人是军团长且在军团频道
                {
                    name += ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Green, Lang.get("chat_04", Lang.get("Guild_name18")));
                }
            }
            else if (m_Data.Channel != ChatChannel.Union)
            {
                if (m_Data.UserInfo.HasUnion())
                {
                    name += ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Green, Lang.get("chat_04", m_Data.UserInfo.UnionNameSX));
                }
            }

            AorText nameLabel = isOhter ? m_OtherName : m_MyName;
            nameLabel.text = name;

            GameObject point = isOhter ? m_OtherVIPPoint : m_MyVIPPoint;
            AorImage vip = isOhter ? m_OtherVIP : m_MyVIP;
            AorImage vip1 = isOhter ? m_OtherVIP1 : m_MyVIP1;
            if (m_Data.UserInfo.IsShowVIP)
            {
                point.SetActive(true);
                // Levels above 9 are drawn as two digit sprites. For example, Vip 23 loads VIP_2
                // into vip and VIP_3 into vip1. Single-digit levels use one sprite and hide vip1.
                if (m_Data.UserInfo.Vip > 9)
                {
                    vip1.gameObject.SetActive(true);
                    vip.LoadImage("Atlas/VipLvAtlas/RGBA/VipLvAtlas_RGBA", "VIP_" + m_Data.UserInfo.Vip / 10);
                    vip1.LoadImage("Atlas/VipLvAtlas/RGBA/VipLvAtlas_RGBA", "VIP_" + m_Data.UserInfo.Vip % 10);
                }
                else
                {
                    vip1.gameObject.SetActive(false);
                    vip.LoadImage("Atlas/VipLvAtlas/RGBA/VipLvAtlas_RGBA", "VIP_" + m_Data.UserInfo.Vip);
                }
            }
            else
            {
                point.SetActive(false);
            }
            AorText sendTime = isOhter ? m_OtherSendTime : m_MySendTime;
            sendTime.text = m_Data.SendTime;
        }
        /// <summary>
        /// GM rows ignore head taps. The sender's string uid is converted to a long before the user
        /// lookup is sent.
        /// </summary>
        void OnOtherHeadEvent()
        {
            if (m_Data.IsGM) return;
            var userId = StringUtils.Str2Long(m_Data.UserInfo.Uid);
            CommonModel.Inst.SendFindUserDataAndShowView(userId, true, true, true, true);
        }
        void OnMyHeadEvent()
        {

        }

        void OnSystemContentEvent()
        {
            OnContentClick();
        }
        void OnOtherContentEvent()
        {
            OnContentClick();
        }
        void OnMyContentEvent()
        {
            OnContentClick();
        }

        /// <summary>
        /// The pattern matches a coordinate pair such as (120,45) or *120,45*: an opening '(' or
        /// '*', digits, a comma, digits, and a closing ')' or '*'. Each match is offered to
        /// OnClickSpecFuntion in order, and the first one it accepts ends the loop. If matches
        /// exist but none is accepted, nothing else happens. A link with no coordinate pair falls
        /// back to the ordinary content click.
        /// </summary>
        void OnJumpClick(string link)
        {
            Regex reg = new Regex(@"[(*][0-9]+?,[0-9]+?[)*]");
            MatchCollection matches = reg.Matches(link);
            if (matches.Count > 0)
            {
                foreach (Match item in matches)
                {
                    if (ChatModel.Instance.OnClickSpecFuntion(item.Value))
                    {
                        // Once a link has been handled, the flag makes the content click from the
                        // same tap do nothing; that click or new data clears it again.
                        m_IsJump = true;
                        return;
                    }
                }
            }
            else
            {
                OnContentClick();
            }
        }

        /// <summary>
        /// Cases are tried in order: audio, battle report, union recommendation, union defence,
        /// then team invite, magic team invite and coordinate message. Only the first match acts.
        /// </summary>
        private void OnContentClick()
        {
            if (m_IsJump)
            {
                m_IsJump = false;
                return;
            }

            if (m_Data.Type == ChatMsgType.Audio)
            {
                // Subscribing before PlayerAudio means a start event raised during that call is
                // still received.
                HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eNameUI.ChatplayerStart, ShowAudioPlayerEffect);
                HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eNameUI.ChatplayerEnd, StopAudioPlayerEffect);

                ChatModel.Instance.PlayerAudio(m_Data.AudioUrl, m_Data.AudioLength, m_Data.AudioUrl);

                // Only messages from other players are marked as listened; the row's red dot hides
                // at once without a full refresh.
                if (m_Data.UserInfo.Uid != PlayerModel.Inst.Uid)
                {
                    m_Data.UpdateListenState(true);
                    m_OtherVoiceRed.gameObject.SetActive(false);
                }
            }
            else if (m_Data.IsBattleReport)
            {
                if (m_Data.BattleUid != 0 && !string.IsNullOrEmpty(m_Data.UserInfo.Uid))
                {
                    ChatModel.Instance.ShowBattleReport(m_Data.UserInfo.Uid, m_Data.BattleUid);
                }
            }
            else if (m_Data.IsUnionMsg)
            {
                if (!string.IsNullOrEmpty(m_Data.UnionMsg_UID))
                {
                    ChatModel.Instance.ShowUnionRecommend(m_Data.UnionMsg_UID);
                }
            }
            else if (m_Data.IsUnionDefenceMsg)    //入侵警告
            {
                // UnionDefenceLocalization must hold at least two entries, used as the two map
                // coordinates. The chat view is closed through a global event before the map guide
                // moves to that position.
                var res = MapViewController.CheckEnableJump(m_Data.UnionDefenceLocalization[0],m_Data.UnionDefenceLocalization[1]);
                if (res)
                {
                    HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_Close);
                    FunctionGuide.Instance.GuideMapView_Pos(m_Data.UnionDefenceLocalization[0], m_Data.UnionDefenceLocalization[1], null, MapJumpType.JustShowSelect);
                }
            }
            else
            {
                if (m_Data.IsTeamInvit)
                {
                    // The team is fetched asynchronously. The callback stores it in m_TeamInfo
                    // because SelectFormationCall reads it after the formation window returns a
                    // choice.
                    GameNetBase.getNet<TeamNet>().GetTeamInfoByTeamUID(m_Data.TeamUID, delegate (TeamInfo teamInfo)
                    {
                        m_TeamInfo = teamInfo;
                        if (m_TeamInfo.IsMyTeam)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Team_72"), 0.5f);
                            return;
                        }
                        else
                        {

                            // For a siege on a town outside the player's own guild while the
                            // player is protected, the formation window opens only through
                            // CheckMineProtect's continuation. Otherwise it opens directly when
                            // the join condition holds.
                            if (teamInfo.Sample.TeamType == (int)TeamTypeEnum.Siege)
                            {
                                MapTileTownData mapTileTownData = teamInfo.Target as MapTileTownData;
                                if (!mapTileTownData.IsMySociatyData && PlayerModel.Inst.CheckIsProtectedState())
                                {
                                    MapFuncMenuManage.Inst.CheckMineProtect(() => { return !mapTileTownData.IsMySociatyData; }, () =>
                                    {
                                        if (teamInfo.IsMeetJoinCondition(true))
                                        {
                                            var action = new CallBack<int>(SelectFormationCall);
                                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default,
                                            FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie,
                                            teamInfo, action);
                                        }
                                    });
                                }
                                else
                                {
                                    if (teamInfo.IsMeetJoinCondition(true))
                                    {
                                        var action = new CallBack<int>(SelectFormationCall);
                                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default,
                                        FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie,
                                        teamInfo, action);
                                    }
                                }
                            }
                            else
                            {
                                if (teamInfo.IsMeetJoinCondition(true))
                                {
                                    var action = new CallBack<int>(SelectFormationCall);
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default,
                                    FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie,
                                    teamInfo, action);

                                }
                            }
                        }
                    });
                }
                else if (m_Data.MagicIsTeamInvit)
                {
                    GameNetBase.getNet<TeamNet>().GetMagicTeamInfoByTeamUID(m_Data.MagicTeamUID, delegate (DragonHoleTeamInfo teamInfo)
                    {
                        m_TeamInfo = teamInfo;
                        if (m_TeamInfo.IsMyTeam)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Team_72"), 0.5f);
                            return;
                        }
                        else
                        {
                            if (teamInfo.IsMeetJoinCondition(true))
                            {
                                var action = new CallBack<int>(SelectMagicFormationCall);
                                // The static sky path is set before OpenUI so the formation window
                                // opens with the dragon-hole variant.
                                FormationWindow.showFormationViewSkyPath = FormationWindow.magicDragonHoleSkyPath;
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default,
                                FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie,
                                teamInfo, action);
                            }
                        }
                    });
                }
                else if (m_Data.IsLocalizationMsg)
                {
                    // Applies the same coordinate pattern as OnJumpClick to the whole message
                    // content. It stops at the first pair that OnClickSpecFuntion accepts and does
                    // nothing when none is accepted.
                    Regex reg = new Regex(@"[(*][0-9]+?,[0-9]+?[)*]");
                    MatchCollection matches = reg.Matches(m_Data.Content);
                    if (matches.Count > 0)
                    {
                        foreach (Match item in matches)
                        {
                            if (ChatModel.Instance.OnClickSpecFuntion(item.Value))
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// index is the key returned by the formation window. The join uses the team stored by the
        /// last magic-team fetch.
        /// </summary>
        private void SelectMagicFormationCall(int index)
        {
            FormationData data = FormationManager.Instance.FormationDic[index];
            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, () =>
            {
                GameNetBase.getNet<TeamNet>().JoinMagicTeam(m_TeamInfo.TeamUID, data.id.ToString(), ParseTeamInfo);
            }, null);
        }

        private void SelectFormationCall(int index)
        {
            FormationData data = FormationManager.Instance.FormationDic[index];
            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, () =>
            {
                // Teams of type dragonHole join through the magic-team request even when they
                // arrived as ordinary team invites.
                switch ((TeamTypeEnum)m_TeamInfo.Sample.TeamType)
                {
                    case TeamTypeEnum.dragonHole:
                        GameNetBase.getNet<TeamNet>().JoinMagicTeam(m_TeamInfo.TeamUID, data.id.ToString(), ParseTeamInfo);
                        break;
                    default:
                        GameNetBase.getNet<TeamNet>().JoinTeam(m_TeamInfo.TeamUID, data.id.ToString(), ParseTeamInfo);
                        break;
                }

            }, null);
        }

        /// <summary>
        /// Called with the team UID once a join request completes, and opens the team room for it.
        /// </summary>
        void ParseTeamInfo(string teamUID)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamRoomWindow, ELoadType.Default, teamUID);
        }

        /// <summary>
        /// Own and system rows ignore the button. For other players' rows, the mode flips and only
        /// the other-player panel is redrawn.
        /// </summary>
        void OnTranslateClickEvent()
        {
            if (!m_Data.IsOther)
                return;

            m_IsTranslate = !m_IsTranslate;
            RefreshOther();
        }

        /// <summary>
        /// args[0] is compared with the original content, so a translation finishing for a message
        /// with identical text also redraws this row.
        /// </summary>
        void OnTranlateGlobalEvent(params object[] args)
        {
            if (m_IsTranslate && (string)args[0] == m_Data.Content)
            {
                RefreshOther();
            }
        }
        /// <summary>
        /// Removes itself on the first start event, whether or not the URL matches, so only the
        /// first start after a tap is checked. A matching URL swaps the static icon for the
        /// animation and hides the red dot.
        /// </summary>
        void ShowAudioPlayerEffect(params object[] args)
        {
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerStart, ShowAudioPlayerEffect);
            var url = args[0] as string;
            if (url == m_Data.AudioUrl)
            {
                if (m_Data.IsMe)
                {
                    m_MyVoiceAnima.SetActive(true);
                    m_MyVoiceIcon.SetActive(false);
                    m_MyVoiceRed.SetActive(false);
                }
                else if (m_Data.IsOther)
                {
                    m_OtherVoiceAnima.SetActive(true);
                    m_OtherVoiceIcon.SetActive(false);
                    m_OtherVoiceRed.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Removes itself on the first end event. A matching URL restores the static icon but
        /// leaves the red dot as it is.
        /// </summary>
        void StopAudioPlayerEffect(params object[] args)
        {
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerEnd, StopAudioPlayerEffect);
            var url = args[0] as string;
            if (url == m_Data.AudioUrl)
            {
                if (m_Data.IsMe)
                {
                    m_MyVoiceAnima.SetActive(false);
                    m_MyVoiceIcon.SetActive(true);
                }
                else if (m_Data.IsOther)
                {
                    m_OtherVoiceAnima.SetActive(false);
                    m_OtherVoiceIcon.SetActive(true);
                }
            }
        }
    }
}
