/*
 * Builds one teammate's state from an ErlArray sent by the server: user data, an assembly
 * deadline, a GID and an optional extra element for subclasses. CountDown measures the deadline
 * against the current Unix time. That value sets the initial assembling state and later moves it
 * to assembled through IsWait. The captain flag comes from comparing this teammate's uid with a
 * given captain uid.
 */
using System;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorCore.Config;

namespace GameLib
{
    public class TeammateInfo
    {
        protected UserData m_UserData;
        protected Int64 m_Time;
        protected string m_GID;
        protected bool m_IsCaptain;
        protected TeammateState m_State;

        public TeammateInfo(ErlArray erlArr, string captainUid)
        {
            InitTeammateInfo(erlArr);
            // Must run after InitTeammateInfo, since it needs m_UserData to be parsed first.
            SetIsCaptain(captainUid);
        }

        public TeammateInfo()
        {
        }

        public void InitTeammateUserInfo(ErlArray erlArr)
        {
            if (erlArr == null)
            {
                return;
            }
            m_UserData = CommonModel.Inst.ParseUserDataForTeam(erlArr);
            // Here the GID is read from the last array element, while InitTeammateInfo reads it
            // from index 2.
            m_GID = erlArr.Value[(erlArr.Value.Length - 1)].GetValueString();

        }

        public TeammateInfo(string _userId)
        {
            m_UserData = new UserData(_userId);
        }

        public TeammateInfo(string _userId, int _fightValue)
        {
            m_UserData = new UserData(_userId);
            m_UserData.UpdateFight(_fightValue);
        }

        public TeammateInfo(ErlArray erlArr)
        {
            InitTeammateInfo(erlArr);
        }

        public void InitTeammateInfo(ErlArray erlArr)
        {
            if (erlArr == null || erlArr.Value.Length < 1)
            {
                return;
            }

            int i = 0;
            // The layout is positional: index 0 user data, 1 deadline, 2 GID, and an optional
            // index 3 passed to ParseSpecial.
            m_UserData = CommonModel.Inst.ParseUserDataForTeam(erlArr.Value[i++] as ErlArray);
            m_Time = StringUtils.Str2Long(erlArr.Value[i++].GetValueString());
            m_GID = erlArr.Value[i++].GetValueString();
            // Runs after m_Time is set because CountDown reads it; for example, a deadline of 1000
            // with the time now at 990 gives 10, so JiJieZhong.
            m_State = CountDown > 0 ? TeammateState.JiJieZhong : TeammateState.YiJiJie;
            if (erlArr.Value.Length > i)
            {
                ParseSpecial(erlArr.Value[i++]);
            }
        }

        public void SetGid(string _gid)
        {
            m_GID = _gid;
        }

        protected virtual void ParseSpecial(ErlType erl)
        {

        }

        public void SetIsCaptain(string captainUid)
        {
            // With no user data the captain flag keeps its earlier value, false by default.
            if (m_UserData == null)
            {
                return;
            }
            m_IsCaptain = captainUid == m_UserData.Uid;
        }

        public string GID
        {
            get { return m_GID; }
        }

        public bool IsCaptain
        {
            get { return m_IsCaptain; }
        }

        public Int64 CountDown
        {
            get { return m_Time - TimeKit.GetNowUnixTime(); }
        }

        public TeammateState State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        public UserData TeamateData
        {
            get { return m_UserData; }
        }

        /// <summary>
        /// Relies on m_UserData having been set by a constructor or an Init call.
        /// </summary>
        public bool IsMe
        {
            get { return m_UserData.Uid == PlayerModel.Inst.Uid; }
        }

        public bool IsWait
        {
            get
            {
                // A CountDown of exactly 0 returns false here, though parsing at 0 gives YiJiJie;
                // only JiJieZhong is changed, and other states stay as they are.
                if (CountDown < 0)
                {
                    m_State = m_State == TeammateState.JiJieZhong ? TeammateState.YiJiJie : m_State;
                    return true;
                }
                return false;
            }
        }
    }
}
