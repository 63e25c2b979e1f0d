using HonorCore.Misc;
using HonorCore.Net.Erl;
using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The mailbox: battle reports, system mail and guild mail, each in its own list, and the
    /// counts of unread or unclaimed items per tab. The lists are filled by MailNet.GetAllMail
    /// and BattleReportNet.GetAllReports; the Need flags say a list must be fetched again.
    /// </summary>
    public class MailModel : ModelBase
    {
        private static MailModel m_Instance;

        public static MailModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MailModel();
                }
                return m_Instance;
            }
        }

        public List<MailData> BattleReportList = new List<MailData>();
        public List<MailData> MailList = new List<MailData>();
        public List<MailData> SociatyMailList = new List<MailData>();

        // Nothing is fetched before the first opening of the mailbox.
        public bool NeedRequesMail = true;
        public bool NeedRequesBattleReport = true;

        public int NewBattleReportCount;
        public int NewInvestigationReportCount;
        public int NewSystemMailCount;
        public int NewNormalMailCount;

        // The counts come from the server's login numbers and pushes until a list has been
        // fetched; from then on they are counted from the list.
        private bool m_ReportLoaded;
        private bool m_MailLoaded;

        /// <summary>
        /// Highest uid of the mail held, sent with the next fetch.
        /// </summary>
        public long MailMaxUid
        {
            get { return System.Math.Max(GetMaxUid(MailList), GetMaxUid(SociatyMailList)); }
        }

        public long BattleReportMaxUid
        {
            get { return GetMaxUid(BattleReportList); }
        }

        private long GetMaxUid(List<MailData> list)
        {
            long max = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Uid > max)
                {
                    max = list[i].Uid;
                }
            }
            return max;
        }

        /// <summary>
        /// Puts the mail into the list of its tab; a mail with the uid of one held replaces it.
        /// </summary>
        public void AddMail(MailData data)
        {
            List<MailData> list = GetMailListByType(data.MailType);
            if (data.MailType == MailType.BattleReport)
            {
                m_ReportLoaded = true;
            }
            else
            {
                m_MailLoaded = true;
            }
            int index = list.FindIndex(v => v.Uid == data.Uid);
            if (index >= 0)
            {
                list[index] = data;
            }
            else
            {
                list.Add(data);
            }
        }

        public List<MailData> GetMailListByType(MailType type)
        {
            switch (type)
            {
                case MailType.BattleReport:
                    return BattleReportList;
                case MailType.Normal:
                    return SociatyMailList;
                default:
                    return MailList;
            }
        }

        public List<MailData> GetMailDataListByType(MailSourceType type)
        {
            List<MailData> result = BattleReportList.FindAll(v => v.SourceType == type);
            result.AddRange(MailList.FindAll(v => v.SourceType == type));
            result.AddRange(SociatyMailList.FindAll(v => v.SourceType == type));
            return result;
        }

        /// <summary>
        /// Recounts the unread or unclaimed items of every fetched list, tells the mail red points
        /// and returns the total of all tabs.
        /// </summary>
        public int GetAllUnreadOrUnattachCount()
        {
            if (m_ReportLoaded)
            {
                NewBattleReportCount = BattleReportList.FindAll(v => v.CheckIsUnreadOrUnattached() && v.SourceType != MailSourceType.Investigation).Count;
                NewInvestigationReportCount = BattleReportList.FindAll(v => v.CheckIsUnreadOrUnattached() && v.SourceType == MailSourceType.Investigation).Count;
            }
            if (m_MailLoaded)
            {
                NewSystemMailCount = MailList.FindAll(v => v.CheckIsUnreadOrUnattached()).Count;
                NewNormalMailCount = SociatyMailList.FindAll(v => v.CheckIsUnreadOrUnattached()).Count;
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Mail_All);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Mail_BattleReport);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Mail_System);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Mail_Normal);
            Main.Inst.GlobalEvent.DispatchEvent(eName.ShowMailCount);
            return NewBattleReportCount + NewInvestigationReportCount + NewSystemMailCount + NewNormalMailCount;
        }

        /// <summary>
        /// Loads the body of the mail (its Attachment) from the server the first time it is
        /// opened, which also marks it read there, then marks it read here and calls back.
        /// </summary>
        public void Read(MailData data, CallBack callback)
        {
            if (data.Attachment != null)
            {
                OnRead(data, callback);
                return;
            }
            CallBack<ErlArray> onBody = delegate(ErlArray body)
            {
                data.Attachment = body;
                OnRead(data, callback);
            };
            if (data.MailType == MailType.BattleReport)
            {
                GameNetBase.getNet<BattleReportNet>().GetReportDetail(PlayerModel.Inst.Uid, data.Uid.ToString(), onBody);
            }
            else
            {
                GameNetBase.getNet<MailNet>().ReadMail(data.Uid.ToString(), onBody);
            }
        }

        private void OnRead(MailData data, CallBack callback)
        {
            if (!data.Readed)
            {
                data.State = 1;
                GetAllUnreadOrUnattachCount();
            }
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Marks the mails read here at once (MailView redraws its list right after), then on the
        /// server.
        /// </summary>
        public void SetReaded(List<MailData> list, CallBack callback)
        {
            List<MailData> mails = new List<MailData>(list);
            for (int i = 0; i < mails.Count; i++)
            {
                if (!mails[i].Readed)
                {
                    mails[i].State = 1;
                }
            }
            GetAllUnreadOrUnattachCount();
            SendByKind(mails, GameNetBase.getNet<BattleReportNet>().SetReportReaded, GameNetBase.getNet<MailNet>().SetMailReaded, delegate
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Deletes the mails on the server, then takes them out of their lists.
        /// </summary>
        public void Delet(List<MailData> list, CallBack callback)
        {
            List<MailData> mails = new List<MailData>(list);
            SendByKind(mails, GameNetBase.getNet<BattleReportNet>().DeletReport, GameNetBase.getNet<MailNet>().DeletMail, delegate
            {
                for (int i = 0; i < mails.Count; i++)
                {
                    GetMailListByType(mails[i].MailType).Remove(mails[i]);
                }
                GetAllUnreadOrUnattachCount();
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Sends the uids of the reports and of the other mail, each joined by commas, through
        /// their own request; done runs once every request sent has answered.
        /// </summary>
        private void SendByKind(List<MailData> list, CallBack<string, CallBack> reportRequest, CallBack<string, CallBack> mailRequest, CallBack done)
        {
            List<string> reportUids = new List<string>();
            List<string> mailUids = new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                (list[i].MailType == MailType.BattleReport ? reportUids : mailUids).Add(list[i].Uid.ToString());
            }
            CallBack sendMail = delegate
            {
                if (mailUids.Count > 0)
                {
                    mailRequest(string.Join(",", mailUids.ToArray()), done);
                }
                else
                {
                    done();
                }
            };
            if (reportUids.Count > 0)
            {
                reportRequest(string.Join(",", reportUids.ToArray()), sendMail);
            }
            else
            {
                sendMail();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Instance = null;
        }
    }
}
