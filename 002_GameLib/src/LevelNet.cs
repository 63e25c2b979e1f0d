/*
 * Sends level-duplicate requests: info, star award query and claim, sweep, and count reset. When
 * the receive state is Succeed, the reply is either fed into LevelModel or passed to the caller's
 * callback. Failures return without calling any callback, so callers get no signal that the
 * request failed.
 */
using GameLib;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class LevelNet : GameNetBase
    {
        /// <summary>
        /// The reply array is parsed into LevelModel before the callback runs, so the callback can
        /// read the updated model.
        /// </summary>
        public void GetDuplicateInfo(CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_duplicate_info");
            Access(msg, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlInfo = obj as ErlKVMessage;
                ErlArray erlRes = erlInfo.GetValue("msg") as ErlArray;
                LevelModel.Instance.GetInfoFromServer(erlRes);
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Same order as GetDuplicateInfo: star award data goes to LevelModel.PraseStarAwardInfo
        /// first, then the optional callback runs.
        /// </summary>
        public void GetStarAward(CallBack callBack = null)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_star_award");
            Access(msg, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlInfo = obj as ErlKVMessage;
                ErlArray erlRes = erlInfo.GetValue("msg") as ErlArray;
                LevelModel.Instance.PraseStarAwardInfo(erlRes);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public void StarAward(int chapterId, int index, CallBack<object> callBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/star_award");
            msg.AddValue("chapter", new ErlInt(chapterId));
            msg.AddValue("index", new ErlInt(index));

            Access(msg, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlInfo = obj as ErlKVMessage;

                // The callback fires only when msg is an ErlArray. A string reply, or any other
                // type, skips it.
                if (!(erlInfo.GetValue("msg") is ErlString) && erlInfo.GetValue("msg") is ErlArray)
                {
                    if (callBack != null)
                    {
                        callBack(erlInfo.GetValue("msg") as ErlArray);
                    }
                }
            });
        }

        /*
        扫荡
        */
        public void Sweep(int levelId, int gid, int number, CallBack<object> callBack)
        {
            // levelId goes out as "sid" and number is sent as given. The callback gets the msg
            // array only when msg is an ErlArray.
            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/sweep");
            msg.AddValue("sid", new ErlInt(levelId));
            msg.AddValue("gid", new ErlInt(gid));
            msg.AddValue("number", new ErlInt(number));

            Access(msg, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlInfo = obj as ErlKVMessage;
                if (erlInfo.GetValue("msg") is ErlArray)
                {
                    if (callBack != null)
                    {
                        callBack(erlInfo.GetValue("msg") as ErlArray);
                    }
                }
            });
        }

        /// <summary>
        /// The reply's contents are not read. The callback only signals that the reset request
        /// succeeded.
        /// </summary>
        public void ResetNum(int levelId, CallBack callBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/reset_num");
            msg.AddValue("sid", new ErlInt(levelId));

            Access(msg, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlInfo = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack();
                }
            });
        }
    }
}
