/*
 * Reads and saves story progress with the server. GetProgress hands the reply array to
 * StoryNodeManager, and SetProgress saves one node id with a type and reports success to the
 * caller.
 */
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore;

namespace GameLib
{
    public class GameStoryNet : GameNetBase
    {
        //得到游戏剧情节节点进度
        public void GetProgress()
        {
            ErlKVMessage kv = new ErlKVMessage("/game/drama/get_drama");
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMessage = obj as ErlKVMessage;
                // No caller is notified; the array, or null for any other type, goes straight to
                // StoryNodeManager.
                StoryNodeManager.Instance.SetProgress(erlMessage.GetValue("msg") as ErlArray);
            }, NetDef.SendType.Queue);
        }

        //设置游戏剧情节点进度
        public void SetProgress(long id,int type,CallBack callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/drama/set_drama");
            // The id is narrowed to int, so only ids within the int range arrive unchanged.
            kv.AddValue("save", new ErlInt((int)id));
            kv.AddValue("type",new ErlInt(type));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var erlMessage = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            }, NetDef.SendType.Queue);
        }
    }
}
