/*
 * Wraps the server requests for a task list and its progress, plus one listener for pushed task
 * updates. Each request method builds an ErlKVMessage for its route, sends it through Access
 * without waiting, and on a Succeed reply reads the reply's "msg" value as an ErlArray. GetInfo
 * loads that array into FirstWeekActivityModel, and GetAward parses it into awards and shows them.
 * SetFinish and SetProgress pass their id lists through IdListToStr and hand the raw reply to the
 * caller. TaskChangeForServer registers a "task" push handler that updates the same model without
 * any request.
 */
using UnityEngine;
using System.Collections.Generic;

using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;

namespace GameLib
{
    public class FirstWeekNet : GameNetBase
    {
        //获取个人任务信息
        public void GetInfo(CallBack<ErlArray> callBack)
        {
            ErlKVMessage _message = new ErlKVMessage("/game/task/get_tasks");
            Access(_message, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                // Any state other than Succeed ends the handler here, so the caller's callback
                // never runs and gets no sign that the request failed.
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage msg = _ReturnMessage as ErlKVMessage;
                ErlArray arr = msg.GetValue("msg") as ErlArray;
                // The model is filled before the callback runs, so code inside the callback
                // already sees the new task data.
                FirstWeekActivityModel.Inst.InitData(arr);
                if(callBack!=null)
                {
                    callBack(arr);
                }
            }, NetDef.SendType.NoWaiting);
        }
        //领取任务奖励
        public void GetAward(int sid, CallBack callBack)
        {
            ErlKVMessage _message = new ErlKVMessage("/game/task/complete");
            _message.AddValue("sid", new ErlInt(sid));
            Access(_message, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage msg = _ReturnMessage as ErlKVMessage;
                ErlArray arr = msg.GetValue("msg") as ErlArray;
                // The parsed awards go to a window that closes itself, and that window is opened
                // before the caller's callback runs.
                List<AwardData> awards = PlayerModel.Inst.ParseAward(arr, 2);
                GetAwardManager.Instance.ShowGetAwardWindow(awards, AwardCloseType.AutoClose);
                if(callBack!=null)
                {
                    callBack();
                }
            }, NetDef.SendType.NoWaiting);
        }
        //设置任务任务流程完成
        public void SetFinish(List<long> taskSidList, CallBack<ErlArray> callBack)
        {
            // An empty list sends nothing and never calls the callback.
            if(taskSidList.Count <= 0)
            {
                return;
            }
            string _sidListStr = IdListToStr(taskSidList);
            ErlKVMessage _message = new ErlKVMessage("/game/task/update");
            _message.AddValue("sids", new ErlString(_sidListStr));
            Access(_message, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage msg = _ReturnMessage as ErlKVMessage;
                ErlArray arr = msg.GetValue("msg") as ErlArray;
                if(callBack!=null)
                {
                    callBack(arr);
                }
            }, NetDef.SendType.NoWaiting);
        }
        
        //设置进度数据
        public void SetProgress(List<long> _dataList, CallBack<ErlArray> callBack)
        {
            // The list must be non-empty and have an even length: 4 values pass, while 3 values or
            // none return silently without a request or a callback.
            if(_dataList.Count <= 0 || _dataList.Count % 2 != 0)
            {
                return;
            }
            string _sidListStr = IdListToStr(_dataList);
            ErlKVMessage _message = new ErlKVMessage("/game/task/set_step");
            // The flattened values go under "sid_step" as one comma-joined string, so values are
            // paired only by their order in the list.
            _message.AddValue("sid_step", new ErlString(_sidListStr));
            Access(_message, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage msg = _ReturnMessage as ErlKVMessage;
                ErlArray arr = msg.GetValue("msg") as ErlArray;
                if(callBack!=null)
                {
                    callBack(arr);
                }
            }, NetDef.SendType.NoWaiting);
        }

        //监听服务器的任务进度推送
        public void TaskChangeForServer()
        {
            // The handler runs for each "task" push after this registration and changes only the
            // model; no caller callback is involved.
            GlobalNet.addEvent("task", delegate(ErlKVMessage msg)
            {
                // This is a direct cast, so a non-null value of another type would throw, while a
                // missing value gives null and is skipped.
                ErlArray arr = (ErlArray)msg.GetValue("msg");
                if(arr == null)
                {
                    return;
                }
                FirstWeekActivityModel.Inst.UpdateProgressForServer(arr);
            }, false);
        }

        //id列表 转换为字符串
        private string IdListToStr(List<long> idList)
        {
            // Joins the ids in list order with a comma only between items, with no spaces: [3, 17,
            // 42] becomes "3,17,42", [5] becomes "5", and an empty list gives "".
            string _sidListStr = "";
            for(int i = 0; i < idList.Count; i++)
            {
                _sidListStr += idList[i].ToString();
                if(i != (idList.Count - 1))
                {
                    _sidListStr += ",";
                }
            }
            return _sidListStr;
        }
    }
}
