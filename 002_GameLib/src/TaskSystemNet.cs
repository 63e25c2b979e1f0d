/*
 * Wraps the server routes for achievements (tasks) and offline tasks. Each request method builds
 * an ErlKVMessage with its route and parameters and sends it through GameNetBase.Access. Its reply
 * handler calls the optional callback only when the state is Succeed, so a failed reply never
 * reaches a callback. OnGetTaskList and OnUpDateTaskInfo feed TaskSystemModel, the first from a
 * requested list and the second from server pushes. OnGetReward also raises a global TaskGetAward
 * event.
 */
namespace GameLib
{
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorCore.Net.Erl;

    public class TaskSystemNet : GameNetBase
    {
        /// <summary>
        /// Gives up a town task. Both ids go out as decimal strings under asid and tsid, and the
        /// callback takes no arguments.
        /// </summary>
        public void AbandonTownTask(long taskId, long townId, CallBack _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/achieve/give_up");
            message.AddValue("asid", new ErlString(taskId.ToString()));
            message.AddValue("tsid", new ErlString(townId.ToString()));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    if (_callBack != null)
                    {
                        _callBack();
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Accepts a task in a town and passes the reply's msg array to the callback. The value is
        /// null if msg is not an ErlArray.
        /// </summary>
        public void AcceptTownTask(long townSid, long taskId, CallBack<object> _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/achieve/accept");
            message.AddValue("town_sid", new ErlString(townSid.ToString()));
            message.AddValue("m_sid", new ErlString(taskId.ToString()));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray parm = response.GetValue("msg") as ErlArray;
                    if (_callBack != null)
                    {
                        _callBack(parm);
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Fetches the task list of one town and hands the msg array to the callback as an object.
        /// </summary>
        public void GetTownTaskList(long townSid, CallBack<object> _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/achieve/town_achieve");
            message.AddValue("town_sid", new ErlString(townSid.ToString()));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray parm = response.GetValue("msg") as ErlArray;
                    if (_callBack != null)
                    {
                        _callBack(parm);
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Claims the star box reward at the given index, which is sent as an int.
        /// </summary>
        public void OnGetBoxReward(int _BoxIndex, CallBack<object> _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/achieve/star_award");
            message.AddValue("index", new ErlInt(_BoxIndex));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray parm = response.GetValue("msg") as ErlArray;
                    if (_callBack != null)
                    {
                        _callBack(parm);
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Requests offline task info. This request uses the NORMAL send type, and its callback
        /// takes no arguments.
        /// </summary>
        public void OnGetOfflineTask(CallBack _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/offline_task/get_info");
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray parm = response.GetValue("msg") as ErlArray;
                    if (_callBack != null)
                    {
                        _callBack();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Claims an offline task award by sid and passes the msg array on.
        /// </summary>
        public void OnGetOfflineTaskReward(int _TaskSID, CallBack<object> _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/offline_task/award");
            message.AddValue("sid", new ErlInt(_TaskSID));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray parm = response.GetValue("msg") as ErlArray;
                    if (_callBack != null)
                    {
                        _callBack(parm);
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Fetches all tasks. The model is updated before the callback runs, so the callback can
        /// read the fresh data.
        /// </summary>
        public void OnGetTaskList(CallBack _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/achieve/get_achieves");
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray m = response.GetValue("msg") as ErlArray;
                    TaskSystemModel.Inst.ReadServerTaskData(m);
                    if (_callBack != null)
                    {
                        _callBack();
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Completes a task and claims its reward.
        /// </summary>
        public void OnGetReward(long _TaskSID, long townSid, CallBack<object> _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/achieve/complete_achieve");
            // The cast keeps the low 32 bits, so a task sid must fit in an int to reach the server
            // unchanged. The town sid goes as a string.
            message.AddValue("sid", new ErlInt((int) _TaskSID));
            message.AddValue("town_sid", new ErlString(townSid.ToString()));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlKVMessage response = obj as ErlKVMessage;
                    ErlArray m = response.GetValue("msg") as ErlArray;
                    if (_callBack != null)
                    {
                        _callBack(m);
                    }
                    // The event fires after the callback and carries the task sid as a long.
                    HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eName.TaskGetAward, new object[] { _TaskSID });
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Refreshes the offline task list. The callback takes no arguments.
        /// </summary>
        public void OnRefreshOfflineTask(CallBack _callBack)
        {
            ErlKVMessage message = new ErlKVMessage("/game/offline_task/refresh");
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    if (_callBack != null)
                    {
                        _callBack();
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Speeds up one offline task, given by sid.
        /// </summary>
        public void OnSpeedUpOfflineTask(int _TaskSID, CallBack _callBack = null)
        {
            ErlKVMessage message = new ErlKVMessage("/game/offline_task/speed_up");
            message.AddValue("sid", new ErlInt(_TaskSID));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray parm = response.GetValue("msg") as ErlArray;
                    if (_callBack != null)
                    {
                        _callBack();
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Starts an offline task. The msg value is converted from its string form with
        /// StringUtils.Str2Int and passed to the callback.
        /// </summary>
        public void OnStartOfflineTask(int _TaskSID, CallBack<int> _callBack)
        {
            ErlKVMessage message = new ErlKVMessage("/game/offline_task/start");
            message.AddValue("sid", new ErlInt(_TaskSID));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlType type = response.GetValue("msg");
                    if (_callBack != null)
                    {
                        _callBack(StringUtils.Str2Int(type.GetValueString()));
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        /// <summary>
        /// Registers a handler for "achieve" pushes that hands the whole message to
        /// TaskSystemModel. It sends no request.
        /// </summary>
        public void OnUpDateTaskInfo()
        {
            GlobalNet.addEvent("achieve", new CallBack<ErlKVMessage>(delegate (ErlKVMessage _msg) {
                TaskSystemModel.Inst.ReadServerPushTaskData(_msg);
            }), false);
        }

        /// <summary>
        /// Reports a task condition as complete, by sid.
        /// </summary>
        public void SendCompleteCondition(int sid, CallBack call)
        {
            ErlKVMessage message = new ErlKVMessage("/game/achieve/complete_condition");
            message.AddValue("sid", new ErlInt(sid));
            base.Access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state) {
                ErlKVMessage response = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }
    }
}
