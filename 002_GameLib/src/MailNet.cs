/*
 * Exchanges mail data with the game server and keeps MailModel in step with it.
 * RegisterMailBroadcast subscribes to the server's "mail" push, which only raises new-mail
 * counters and sets NeedRequesMail. GetAllMail then pulls mail, parses each entry into MailData,
 * trims MailList and SociatyMailList to 60 entries each by priority, and re-sorts them by Uid.
 * When a callback is given, it also clears the flag. The other methods each send one request
 * through the inherited Access and, on a Succeed reply, call back either with nothing or with the
 * reply's "msg". GetBattleData builds a BattleData for the caller instead.
 */
using BattleSystem;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameLib
{
    public class MailNet : GameNetBase
    {
        /// <summary>
        /// Push handling starts only once this is called. Each push sets NeedRequesMail to true,
        /// and GetAllMail resets it after it refreshes and calls back.
        /// </summary>
        public void RegisterMailBroadcast()
        {
            GlobalNet.addEvent("mail", new CallBack<ErlKVMessage>((_msg) =>
            {
                ErlKVMessage msg = _msg;

                MailModel.Instance.NeedRequesMail = true;

                // The pushed text is compared with the string form of GetHashCode on two
                // MailSourceType members. Sociaty and AttackCity sources raise the normal-mail
                // counter, and any other value raises the system-mail counter.
                if (msg.GetValue("msg").GetValueString().Equals(MailSourceType.Sociaty.GetHashCode().ToString())
                    || msg.GetValue("msg").GetValueString().Equals(MailSourceType.AttackCity.GetHashCode().ToString()))
                {
                    MailModel.Instance.NewNormalMailCount += 1;
                }
                else
                {
                    MailModel.Instance.NewSystemMailCount += 1;
                }

                // The sound and the NewMail event fire on every push, whichever counter was
                // raised.
                GameAudioManager.Inst.PlayAudioByID(19, false, null);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.NewMail);
            }), false);
        }
        /// <summary>
        /// 拉取邮件
        /// </summary>
        /// <param name="maxUid">需要拉取的最大UID</param>
        public void GetAllMail(string maxUid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/mail/get_mails");
            // maxUid is sent as text without checks; which mails it selects is decided by the
            // server.
            msg.AddValue("max", new ErlString(maxUid));

            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                ErlKVMessage recvMsg = obj as ErlKVMessage;

                // A string payload is how the server answers with no mail or an error. Returning
                // here skips the trimming, but the caller is still notified.
                if (recvMsg.GetValue("msg") is ErlString)
                {
                    // NeedRequesMail is cleared and the unread/unattached counts are recomputed
                    // only inside this null check, so a call without a callback leaves the flag
                    // set.
                    if (callback != null)
                    {
                        callback();

                        MailModel.Instance.NeedRequesMail = false;

                        MailModel.Instance.GetAllUnreadOrUnattachCount();
                    }
                    return;
                }

                ErlArray mailList = recvMsg.GetValue("msg") as ErlArray;
                MailData data = null;
                // Each element is parsed into a new MailData and passed to MailModel.AddMail. This
                // loop does not itself choose between MailList and SociatyMailList.
                for (int i = 0; i < mailList.Value.Length; i++)
                {
                    ErlArray currMail = mailList.Value[i] as ErlArray;
                    data = new MailData();
                    data.ParseData(currMail);

                    MailModel.Instance.AddMail(data);
                }

                // 邮件最大值控制，超出最大值剔除超出的部分
                int maxCount = 60;
                // SociatyMailList has its own cap, checked separately, so after trimming the two
                // lists hold at most 120 mails together.
                int maxSociatyCount = 60;

                // Sorting descending on a bool puts true first. Mails are ranked by group:
                // attachment 1 with state 0, then attachment 1 with state 1, then 2 with 2, then 0
                // with 0, then 0 with 1, then everything else, with Uid descending inside each
                // group. For example, a mail with attachment 1 and state 1 outranks one with
                // attachment 0 and state 0, whatever their Uids.
                MailModel.Instance.MailList = MailModel.Instance.MailList.OrderByDescending(v => v.AttachmentState == 1 && v.State == 0).ThenByDescending(v => v.AttachmentState == 1 && v.State == 1).ThenByDescending(v => v.AttachmentState == 2 && v.State == 2).ThenByDescending(v => v.AttachmentState == 0 && v.State == 0).ThenByDescending(v => v.AttachmentState == 0 && v.State == 1).ThenByDescending(v => v.Uid).ToList();
                if (MailModel.Instance.MailList.Count > 0 && MailModel.Instance.MailList.Count > maxCount)
                {
                    // RemoveAt(i--) followed by the loop's i++ keeps i at maxCount, so the item at
                    // index 60 is removed until Count reaches 60. With 65 mails, the five
                    // lowest-ranked are dropped.
                    for (int i = maxCount; i < MailModel.Instance.MailList.Count; i++)
                    {
                        MailModel.Instance.MailList.RemoveAt(i--);
                    }
                }

                // After trimming, the list is re-sorted by Uid alone. The priority ranking
                // therefore decides only which mails are kept, not the stored order.
                MailModel.Instance.MailList = MailModel.Instance.MailList.OrderByDescending(v => v.Uid).ToList();
                MailModel.Instance.SociatyMailList = MailModel.Instance.SociatyMailList.OrderByDescending(v => v.AttachmentState == 1 && v.State == 0).ThenByDescending(v => v.AttachmentState == 1 && v.State == 1).ThenByDescending(v => v.AttachmentState == 2 && v.State == 2).ThenByDescending(v => v.AttachmentState == 0 && v.State == 0).ThenByDescending(v => v.AttachmentState == 0 && v.State == 1).ThenByDescending(v => v.Uid).ToList();

                // The same trim is applied to SociatyMailList, using maxSociatyCount.
                if (MailModel.Instance.SociatyMailList.Count > 0 && MailModel.Instance.SociatyMailList.Count > maxSociatyCount)
                {
                    for (int i = maxSociatyCount; i < MailModel.Instance.SociatyMailList.Count; i++)
                    {
                        MailModel.Instance.SociatyMailList.RemoveAt(i--);
                    }
                }

                MailModel.Instance.SociatyMailList = MailModel.Instance.SociatyMailList.OrderByDescending(v => v.Uid).ToList();
                if (callback != null)
                {
                    callback();

                    MailModel.Instance.NeedRequesMail = false;

                    MailModel.Instance.GetAllUnreadOrUnattachCount();
                }
            },NetDef.SendType.NORMAL);
        }
        /// <summary>
        /// 阅读邮件
        /// </summary>
        public void ReadMail(string uid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/mail/read");
            msg.AddValue("uid", new ErlString(uid));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                ErlKVMessage recvMsg = obj as ErlKVMessage;
                // A reply whose "msg" is not an array reaches the callback as null. The array is
                // not parsed and MailModel is not touched here.
                ErlArray info = recvMsg.GetValue("msg") as ErlArray;

                if (callback != null)
                {
                    callback(info);
                }
            }, NetDef.SendType.NORMAL);
        }
        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="type">邮件类型</param>
        /// <param name="title">邮件主题</param>
        /// <param name="content">邮件内容</param>
        /// <param name="roleUids">玩家UID（以逗号分割）</param>
        public void SendMail(int type, string title, string content, string roleUids, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/mail/send_mail");
            msg.AddValue("type", new ErlInt(type));
            msg.AddValue("title", new ErlString(title));
            msg.AddValue("content", new ErlString(content));
            // roleUids goes out as one string and is not split or validated here.
            msg.AddValue("uids", new ErlString(roleUids));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                if(callback!=null)
                {
                    callback();
                }
            }, NetDef.SendType.NORMAL);
        }
        /// <summary>
        /// 获取邮件附件
        /// </summary>
        /// <param name="uids">邮件UID</param>
        public void TakeMailAttachment(string uids, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/mail/take");
            msg.AddValue("uids", new ErlString(uids));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                ErlKVMessage recvMsg = obj as ErlKVMessage;
                // The attachment result array is passed through unparsed, and this handler leaves
                // MailModel untouched.
                ErlArray info = recvMsg.GetValue("msg") as ErlArray;

                if (callback != null)
                {
                    callback(info);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 设置信件类型
        /// </summary>
        public void SetMailFlag(string uids, int flag, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/mail/set_flag");
            msg.AddValue("uid", new ErlString(uids));
            // flag is sent as an int with no range check, and a Succeed reply only triggers the
            // callback without changing MailModel.
            msg.AddValue("flag", new ErlInt(flag));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                if (callback != null)
                {
                    callback();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 设置邮件已读
        /// </summary>
        public void SetMailReaded(string uids, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/mail/reads");
            // Only a Succeed reply calls back. No read state is changed in MailModel here.
            msg.AddValue("uids", new ErlString(uids));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                if (callback != null)
                {
                    callback();
                }
            }, NetDef.SendType.NORMAL);
        }
        /// <summary>
        /// 删除邮件
        /// </summary>
        public void DeletMail(string uids, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/mail/del_mails");
            // As with the other write requests, the local mail lists are not changed here after
            // the delete succeeds.
            msg.AddValue("uids", new ErlString(uids));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                if (callback != null)
                {
                    callback();
                }
            }, NetDef.SendType.NORMAL);
        }

        
        /// <summary>
        /// 获取战斗数据
        /// </summary>
        public void GetBattleData(string uid, CallBack<BattleData> callBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/report/get_playback_detail");
            msg.AddValue("uid", new ErlString(uid));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                
                ErlKVMessage recvMsg = obj as ErlKVMessage;

                ErlArray battleDataArray = recvMsg.GetValue("msg") as ErlArray;
                // Only an array payload produces a BattleData. Any other payload ends the handler
                // without calling back, so the caller is not told.
                if (battleDataArray != null)
                {
                    BattleData data = new BattleData();
                    data.Init(battleDataArray);

                    if (callBack != null) { callBack(data); }
                }

            }, NetDef.SendType.NORMAL);
        }
    }
}
