/*
 * Singleton that returns the current player's intelligence queue entries. It takes the LookBrid
 * entries from the message queue manager, sorts them by the start time of their MapArmyData and
 * keeps those whose userUid equals the player's Uid.
 */
using System.Collections.Generic;
using System.Linq;

namespace GameLib
{
    public class LookBridModel : ModelBase
    {
        private static LookBridModel instance;

        /// <summary>
        /// 单例模式
        /// </summary>
        public static LookBridModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new LookBridModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// 获取军事情报队列数据
        /// </summary>
        /// <returns></returns>
        public List<MSGQueueItemData> GetCurrSpyQueueData()
        {
            List<MSGQueueItemData> list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.LookBrid);
            // Every entry's Arg must be a MapArmyData, or reading startTime throws; OrderBy is
            // stable, so entries with equal start times keep their queue order.
            list = list.OrderBy(v => (v.Arg as MapArmyData).startTime).ToList();
            List<MSGQueueItemData> _list = new List<MSGQueueItemData>();
            for (int i = 0; i < list.Count; i++)
            {
                MapArmyData spydata = list[i].Arg as MapArmyData;
                if (spydata.userUid == PlayerModel.Inst.Uid)
                {
                    _list.Add(list[i]);
                }
            }
            return _list;
        }
    }
}
