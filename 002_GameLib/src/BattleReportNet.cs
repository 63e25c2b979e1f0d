/*
 * Wraps the battle-report requests and the new-report push for the mail screens, keeping
 * MailModel's report list, counters and NeedRequesBattleReport flag in step with the server. The
 * push handler marks the list as needing a reload and bumps a counter, and GetAllReports then
 * loads reports into MailModel, trims the stored list and clears the flag. The load, mark-read and
 * delete calls refresh MailModel's unread counts after the caller's callback runs. Each request
 * sends a key/value message through Access and acts only when the reply state is Succeed, so a
 * failed call never reaches the caller's callback.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore;
using HonorFore.App;
using System.Linq;
namespace GameLib
{
    public class BattleReportNet : GameNetBase
    {
        /// <summary>
        /// Registers a handler for the "report_new" push. Each push marks the report list as
        /// needing a request and raises the new-mail signals.
        /// </summary>
        public void RegisterBattleReportBroadcast()
        {
            GlobalNet.addEvent("report_new", delegate(ErlKVMessage _msg)
            {
                MailModel.Instance.NeedRequesBattleReport = true;
                // The payload's "msg" is read as a string report type and compared with the
                // Investigation enum value written as text, so only an exact text match counts as
                // an investigation report.
                var _type = _msg.GetValue("msg") as ErlType;
                var val = _type.GetValueString();
                Log.Debug("日志 战报来了");
                // SpySuccess is raised for every new report, whatever its type, before the
                // counters change.
                Main.Inst.GlobalEvent.DispatchEvent(eName.SpySuccess);

                // Every other report type, including one that is not recognised, falls through to
                // the battle report counter.
                if(val.Equals(((int)(GameBattleType.Investigation)).ToString()))
                {
                    MailModel.Instance.NewInvestigationReportCount += 1;
                }
                else
                {
                    MailModel.Instance.NewBattleReportCount += 1;
                }
                GameAudioManager.Inst.PlayAudioByID(19);
                // NewMail is raised after the counter update, so listeners already see the
                // incremented count.
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.NewMail);
            });
        }

        /// <summary>
        /// Requests the report list with maxUid sent as "max" and adds each returned entry to
        /// MailModel. It then trims the stored list to the newest 40 fight-type and newest 10
        /// investigation reports.
        /// </summary>
        public void GetAllReports(string maxUid, CallBack callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/report/get_reports");
            kv.AddValue("max", new ErlString(maxUid));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var erlMessage = obj as ErlKVMessage;
                // A string reply ends handling here: no mails are added, the callback does not run
                // and NeedRequesBattleReport stays set.
                if (erlMessage.GetValue("msg") is ErlString)
                {
                    return;
                }
                var msgs = erlMessage.GetValue("msg") as ErlArray;
                MailData m = null;
                // Each element is an array that MailData.ParseData turns into one mail. An empty
                // reply array adds nothing, but the callback still runs and the flag is still
                // cleared.
                for (int i = 0; i < msgs.Value.Length; i++)
                {
                    var data = msgs.Value[i] as ErlArray;
                    m = new MailData();
                    m.ParseData(data);
                    MailModel.Instance.AddMail(m);
                }
                if (MailModel.Instance.BattleReportList.Count > 0)
                {
                    // Sorting newest first by StartTime puts BattleReportList in that order before
                    // the per-type lists are taken from it.
                    MailModel.Instance.BattleReportList = MailModel.Instance.BattleReportList.OrderByDescending(v => v.StartTime).ToList();
                    List<MailData> fightReport = MailModel.Instance.GetMailDataListByType(MailSourceType.Fight);
                    List<MailData> investigationMailDatas = MailModel.Instance.GetMailDataListByType(MailSourceType.Investigation);
                    List<MailData> collectionReport = MailModel.Instance.GetMailDataListByType(MailSourceType.Collection);
                    List<MailData> nullReport = MailModel.Instance.GetMailDataListByType(MailSourceType.NullBattleReport);

                    // Collection and null-battle reports are merged into the fight list, so all
                    // three kinds share the same 40 places.
                    for (int i = 0; i < collectionReport.Count; i++)
                    {
                        fightReport.Add(collectionReport[i]);
                    }
                    for (int i = 0; i < nullReport.Count; i++)
                    {
                        fightReport.Add(nullReport[i]);
                    }
                    List<MailData> needToRemoveMaillList = new List<MailData>();
                    fightReport = fightReport.OrderByDescending(v => v.StartTime).ToList();
                    // Every entry past index 39 in the newest-first list is queued for removal.
                    // For example, 45 combined reports queue the 5 oldest, at indices 40 to 44.
                    if (fightReport.Count > 40)
                    {
                        for (int i = 40; i < fightReport.Count; i++)
                        {
                            needToRemoveMaillList.Add(fightReport[i]);
                        }
                    }
                    investigationMailDatas = investigationMailDatas.OrderByDescending(v => v.StartTime).ToList();
                    // Investigation reports have their own cap of 10, so 12 of them queue the 2
                    // oldest.
                    if (investigationMailDatas.Count > 10)
                    {
                        for (int i = 10; i < investigationMailDatas.Count; i++)
                        {
                            needToRemoveMaillList.Add(investigationMailDatas[i]);
                        }
                    }

                    // Removal runs only after both candidate lists are built, so the lists being
                    // read never change during collection. List.Remove takes out the first
                    // matching entry for each candidate.
                    for (int i = 0; i < needToRemoveMaillList.Count; i++)
                    {
                        MailModel.Instance.BattleReportList.Remove(needToRemoveMaillList[i]);
                    }
                }
                // The callback runs before the unread counts are refreshed and before the flag is
                // cleared, so it still sees NeedRequesBattleReport as true.
                if (callback != null)
                {
                    callback();
                }
                MailModel.Instance.GetAllUnreadOrUnattachCount();
                MailModel.Instance.NeedRequesBattleReport = false;
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// Requests one report's detail by role uid and report uid and hands the reply's "msg" to
        /// the callback. A value that is not an array reaches the callback as null.
        /// </summary>
        public void GetReportDetail(string roleUid, string reportUid, CallBack<ErlArray> callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/report/get_report_detail");
            kv.AddValue("ruid", new ErlString(roleUid));
            kv.AddValue("uid", new ErlString(reportUid));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var erlMessage = obj as ErlKVMessage;
                var msg = erlMessage.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(msg);
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        ///  设置邮件 收藏状态
        /// </summary>
        /// <param name="uids">用"，"隔开的uids</param>
        /// <param name="flag">1:收藏 0:不收藏</param>
        /// <param name="callback"></param>
        public void SetReportFlag(string uids, int flag, CallBack callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/report/set_flag");
            // All uids go over as one string, so several reports can be flagged in one call.
            kv.AddValue("uid", new ErlString(uids));
            kv.AddValue("flag", new ErlInt(flag));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                if (callback != null)
                {
                    callback();
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 设置邮件为已读
        /// </summary>
        /// <param name="uids"></param>
        /// <param name="callback"></param>
        public void SetReportReaded(string uids, CallBack callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/report/mark_reads");
            kv.AddValue("uids", new ErlString(uids));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                if (callback != null)
                {
                    callback();
                }
                // Counts are refreshed only after a successful reply and after the callback has
                // run, so the callback still sees the old counts.
                MailModel.Instance.GetAllUnreadOrUnattachCount();
            }, NetDef.SendType.Queue);

        }

        /// <summary>
        /// 邮件删除
        /// </summary>
        /// <param name="uids"></param>
        /// <param name="callback"></param>
        public void DeletReport(string uids, CallBack callback)
        {
            // Deleting follows the same order as marking read: success check, then the callback,
            // then the unread count refresh.
            ErlKVMessage kv = new ErlKVMessage("/game/report/del_reports");
            kv.AddValue("uids", new ErlString(uids));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                if (callback != null)
                {
                    callback();
                }
                MailModel.Instance.GetAllUnreadOrUnattachCount();
            }, NetDef.SendType.Queue);
        }
    }
}
