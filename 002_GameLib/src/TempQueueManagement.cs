using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// The temporary queues (extra building slots from items), by queue type; a slot ends at its
    /// EndTime.
    /// </summary>
    public class TempQueueManagement
    {
        private static TempQueueManagement instance;

        public static TempQueueManagement Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TempQueueManagement();
                }
                return instance;
            }
        }

        private Dictionary<QueueTypeEnum, List<TempQueueInfo>> mQueues = new Dictionary<QueueTypeEnum, List<TempQueueInfo>>();

        /// <summary>
        /// The slots of the type still running.
        /// </summary>
        public List<TempQueueInfo> GetTempQueueInfoByType(QueueTypeEnum type)
        {
            List<TempQueueInfo> list;
            if (!mQueues.TryGetValue(type, out list))
            {
                list = new List<TempQueueInfo>();
                mQueues.Add(type, list);
            }
            list.RemoveAll(info => info.Countdown < 0);
            return list;
        }

        public int GetCountByQueueTypeEnum(QueueTypeEnum type)
        {
            return GetTempQueueInfoByType(type).Count;
        }

        /// <summary>
        /// A slot from the server's data, replacing the one with the same queue id.
        /// </summary>
        public void SetTempQueueInfo(QueueTypeEnum type, TempQueueInfo info)
        {
            List<TempQueueInfo> list = GetTempQueueInfoByType(type);
            list.RemoveAll(q => q.QueueID == info.QueueID);
            list.Add(info);
        }

        /// <summary>
        /// A slot an item opened, or the longer time of a slot already open.
        /// </summary>
        public void AddTempQueueInfo(QueueTypeEnum type, TempQueueInfo info)
        {
            SetTempQueueInfo(type, info);
            Main.Inst.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, MSGQueueType.BuildingUpgrade, 0L, null);
        }

        public void DelTempQueueInfo(TempQueueInfo info)
        {
            List<TempQueueInfo> list;
            if (info != null && mQueues.TryGetValue(info.QueueType, out list))
            {
                list.Remove(info);
            }
        }

        public void Dispose()
        {
            mQueues.Clear();
            instance = null;
        }
    }
}
