/*
 * Holds one chat message for display: its channel, sender, timestamp and text, plus flags for
 * special kinds such as battle reports, union, team-invite, defence and GM messages, voice data
 * and a chat-frame skin. A message is filled either by UpdateSelfData, which copies the sender
 * details from the local player's models, or by UpdateOtherData, which takes them from arguments.
 * The other Update methods then set the special-kind flags one group at a time. Read-only
 * properties expose the fields. A few derived properties (IsCanTranlateContent, IsMe, IsOther,
 * SkinConfig) combine the fields with the current player's uid or the skin model.
 */
using UnityEngine;


namespace GameLib
{
    public class ChatBaseData
    {
        private ChatChannel m_Channel;  
        private UserData m_Data;  

        /// <summary>
        /// Display form of m_nTime, rebuilt with TimeUtils.GetTime_Hms whenever UpdateSelfData or
        /// UpdateOtherData sets the timestamp, and not recomputed anywhere else.
        /// </summary>
        private string m_nSendTime;    /// 发送时间   (对于用户数据：把m_nTime转化为字符串)
        private long m_nTime;          ///发送时间  
        private string m_nContent;     /// 发送的内容
        private string m_TranslateContent = "";  /// 翻译后的内容
        private ChatMsgType m_Type = ChatMsgType.Text;       /// 发送类型
        /// <summary>
        /// Defaults to true, so a message counts as read until UpdateLookState(false) is called;
        /// ChatData.GetUnreadMsgCount depends on this flag.
        /// </summary>
        private bool m_bIsLook = true;         /// 是否阅读
        private bool m_bBattleReport;          /// 是否为战报
        private long m_nBattleUid;
        private bool m_bIsLocalizationMsg;
        private bool m_bIsUnionMsg;                     /// 是否为公会消息
        private bool m_bIsTeamInviteMsg;                /// 是否为公会组队邀请消息
        private bool m_bIsUnionDefenceMsg;              /// 是否为与公会成员聊天时需要的军情消息
        /// <summary>
        /// Fixed two-slot array written by UpdateUnionDefenceMsg: index 0 holds x and index 1 holds
        /// y.
        /// </summary>
        private int[] m_nUnionDefenceLocalization = new int[2];
        /// <summary>
        /// Set together with m_bIsUnionMsg from the unionUid argument of UpdateUnionMsg.
        /// </summary>
        private string m_strUnionMsgUid;               ///  战报消息是否点击
        /// <summary>
        /// Set to true only by UpdateOtherData when the sender uid is "-1"; UpdateSelfData sets it
        /// to false.
        /// </summary>
        private bool m_bIsGM;                          /// 是否为GM发送的信息
        private string m_strAuioUrl;                   /// 语音下载地址
        private int m_nAudioLength;                    ///  语音时长
        private bool m_bIsListen;                      ///  是否播放

        private long m_skinSid;      //聊天框皮肤
        /// <summary>
        /// Cache for SkinConfig, filled on first read from m_skinSid.
        /// </summary>
        private ResSkinConfig m_skinConfig;    //聊天框皮肤

        #region 联盟队伍  玩家强行自主组队不叫发现联盟队伍
        //联盟组队(联盟战斗专用)
        private string m_TeamUID;
        private bool m_IsTeamInvit;

        //联盟魔法组队(联盟远征战专用)
        private string m_MagicTeamUID;
        private bool m_IsMagicTeamInvit;
        #endregion

        #region 属性
        public ChatChannel Channel  //聊天频道
        {
            get
            {
                return m_Channel;
            }
        }

        /// <summary>
        /// Never null in the shown code, because m_Data is created in the constructor and
        /// afterwards only updated in place.
        /// </summary>
        public UserData UserInfo   ///  发送者  
        {
            get
            {
                return m_Data;
            }
        }

        public string SendTime     /// 发送时间   
        {
            get
            {
                return m_nSendTime;
            }
        }

        public long Time     /// 发送时间戳
        {
            get
            {
                return m_nTime;
            }
        }

        public string Content         /// 发送的内容
        {
            get
            {
                return m_nContent;
            }
            set
            {
                m_nContent = value;
            }
        }
        public string TranlateContent  //聊天翻译内容
        {
            get 
            { 
                return m_TranslateContent; 
            }
            set
            {
                m_TranslateContent = value;
            }
        }
        /// <summary>
        /// 能否翻译
        /// </summary>
        public bool IsCanTranlateContent
        {
            get
            {
                // Translation is offered only for plain text from another user. Audio messages are
                // excluded, because UpdateAudioMsg switches Type away from Text, and so is any
                // message with a special-kind or GM flag.
                return UserInfo != null && UserInfo.Uid != PlayerModel.Inst.Uid && Type == ChatMsgType.Text
                    && !IsBattleReport && !IsLocalizationMsg && !IsUnionMsg
                    && !IsTeamInviteMsg && !IsUnionDefenceMsg && !IsGM;
            }
        }

        public ChatMsgType Type   /// 发送类型
        {
            get
            {
                return m_Type;
            }
        }

        public bool IsLook         /// 是否阅读
        {
            get
            {
                return m_bIsLook;
            }
        }

        public bool IsBattleReport        /// 是否为战报
        {
            get 
            {
                return m_bBattleReport;
            }
        }

        public long BattleUid    /// 战报消息所用的Uid
        {
            get 
            {
                return m_nBattleUid;
            }
        }

        public bool IsLocalizationMsg
        {
            get
            {
                return m_bIsLocalizationMsg;
            }
        }

        public bool IsUnionMsg        /// 是否为公会
        {
            get
            {
                return m_bIsUnionMsg;
            }
        }

        public bool IsTeamInviteMsg
        {
            get
            {
                return m_bIsTeamInviteMsg;
            }
        }

        public bool IsUnionDefenceMsg      //是否为军情
        {
            get
            {
                return m_bIsUnionDefenceMsg;
            }
        }

        /// <summary>
        /// 军情定位x，y
        /// </summary>
        public int[] UnionDefenceLocalization
        {
            get
            {
                // Returns the internal array itself, so a caller that writes into it changes this
                // message's stored position.
                return m_nUnionDefenceLocalization;
            }
        }

        public string UnionMsg_UID        //战报消息是否点击
        {
            get
            {
                return m_strUnionMsgUid;
            }
        }
         
        public bool IsGM        //是否为GM发送的信息
        {
            get
            {
                return m_bIsGM;
            }
        }

        public string AudioUrl            //语音下载地址
        {
            get 
            {
                return m_strAuioUrl;
            }
        }

        public int AudioLength            //语音时长
        {
            get
            {
                return m_nAudioLength;
            }
        }

        public bool IsListner            //是否播放
        {
            get
            {
                return m_bIsListen;
            }
        }
        public long SkinSid//聊天框皮肤
        {
            get
            {
                return m_skinSid;
            }
        }

        //获取战斗队伍UID
        public string TeamUID
        {
            get { return m_TeamUID; }
        }
        //战斗是否是队伍邀请
        public bool IsTeamInvit
        {
            get { return m_IsTeamInvit; }
        }

        //获取远征战斗队伍UID
        public string MagicTeamUID
        {
            get { return m_MagicTeamUID; }
        }
        //远征战是否是队伍邀请
        public bool MagicIsTeamInvit
        {
            get { return m_IsMagicTeamInvit; }
        }

        /// <summary>
        /// 是否发送者
        /// </summary>
        public bool IsOther
        {
            get
            {
                // A GM message is treated as neither IsOther nor IsMe, so both return false for
                // it; for any other message exactly one of them is true.
                return !IsGM && UserInfo.Uid != PlayerModel.Inst.Uid;
            }
        }
        //自己是否发送者
        public bool IsMe
        {
            get
            {
                return !IsGM && UserInfo.Uid == PlayerModel.Inst.Uid;
            }
        }
        public ResSkinConfig SkinConfig
        {
            get
            {
                // The config is looked up on first read and then reused. A later update that
                // changes m_skinSid does not clear this cache. A null lookup result is not cached,
                // so it is looked up again on the next read.
                if (m_skinConfig == null)
                {
                    m_skinConfig= ResSkinModel.Inst.GetConfig(ResSkinType.Chat, m_skinSid);
                }

                return m_skinConfig;
            }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ChatBaseData()
        {
            // The single UserData instance is filled by UpdateSelfData or UpdateOtherData rather
            // than replaced.
            m_Data = new UserData();
        }

        public void UpdateLookState(bool bIsLook)
        {
            m_bIsLook = bIsLook;
        }

        public void UpdateListenState(bool bIsListen)
        {
            m_bIsListen = bIsListen;
        }

        /// <summary>
        /// 更新自己发送的数据
        /// </summary>
        public void UpdateSelfData(ChatChannel channel, string content, long time, ChatMsgType type,long skinId)
        {
            // Sender fields come from the player, guild and formation singletons, so those models
            // must be loaded before a local message is built.
            m_Data.UpdateData(PlayerModel.Inst.Uid, PlayerModel.Inst.Nickname, PlayerModel.Inst.IconId,
                PlayerModel.Inst.VipLv,PlayerModel.Inst.IsShowVIP,SociatySystemModel.Inst.MySociatyData.Uid,
                SociatySystemModel.Inst.MySociatyData.Name, FormationManager.Instance.GetAllFightingInFormation(),
                PlayerModel.Inst.Lv,0,0, SociatySystemModel.Inst.MySociatyData.NameSX);

            m_Channel = channel;
            m_nTime = time;
            m_nSendTime = TimeUtils.GetTime_Hms(m_nTime);  
            m_nContent = content;
            m_Type = type;
            m_bIsGM = false;
            // The skin id is stored without resetting m_skinConfig, so an earlier SkinConfig read
            // keeps its result.
            m_skinSid = skinId;
        }

        /// <summary>
        /// 更新其他用户发送的数据  
        /// </summary>
        public void UpdateOtherData(ChatChannel channel, string userUid, int userIcon, string userName, int userLv, int userVip, bool isShowVIP, int sendTime,
            string content,long skinSid, string unionUid="",string unionName = "", int fightValue = 0,string unionNameSX="")
        {
            m_Channel = channel;
            // The int send time widens into the long field, and both update paths format it the
            // same way.
            m_nTime = sendTime;
            m_nSendTime = TimeUtils.GetTime_Hms(m_nTime);  
            m_nContent = content;
            m_Data.UpdateData(userUid,userName,userIcon,userVip,isShowVIP,unionUid,unionName,fightValue,userLv,0,0,unionNameSX);
            // A sender uid of "-1" marks a GM message, which is then excluded from translation and
            // from IsMe and IsOther.
            m_bIsGM = userUid == "-1";
            m_skinSid = skinSid;
        }

        public void UpdateBattleReport(bool bBattleReport, long battleUid)
        {
            m_bBattleReport = bBattleReport;
            // The battle uid is stored whether or not bBattleReport is true.
            m_nBattleUid = battleUid;
        }

        public void UpdateLocaliationState(bool bLocalizationMsg)
        {
            m_bIsLocalizationMsg = bLocalizationMsg;
        }

        public void UpdateUnionMsg(bool bUnionMsg,string unionUid)
        {
            m_bIsUnionMsg = bUnionMsg;
            m_strUnionMsgUid = unionUid;
        }

        public void UpdateAudioMsg(string url, int audioLength)
        {
            // Switches Type to Audio over the Text default, which also makes IsCanTranlateContent
            // false.
            m_Type = ChatMsgType.Audio;
            m_strAuioUrl = url;
            m_nAudioLength = audioLength;
        }

        public void UpdateUnionDefenceMsg(bool bUnionDefenceMsg, int x, int y)
        {
            m_bIsUnionDefenceMsg = bUnionDefenceMsg;
            // Writes into the existing array, so a reference obtained earlier from
            // UnionDefenceLocalization sees the new values.
            m_nUnionDefenceLocalization[0] = x;
            m_nUnionDefenceLocalization[1] = y;
        }

        public void UpdateTeamUIDInvitMsg(bool isTeamInvit,string teamUID)
        {
            m_IsTeamInvit = isTeamInvit;
            m_TeamUID = teamUID;
        }

        public void UpdateMagicTeamUIDInvitMsg(bool isTeamInvit, string teamUID)
        {
            m_MagicTeamUID = teamUID;
            m_IsMagicTeamInvit = isTeamInvit;
        }
    }
}
