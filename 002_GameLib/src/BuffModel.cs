using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// The player's active buffs. Each is a Buff entry of MSGQuequeManager (SID the BuffConfig id)
    /// running from its start for its time; while it runs its BuffConfig.attr counts as an
    /// attribute bonus of the Buff source.
    /// </summary>
    public class BuffModel : ModelBase
    {
        private static BuffModel _instance;
        public static BuffModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BuffModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The buffs from the login data: [[buff id, start time, end time], ...].
        /// </summary>
        public void InitData(ErlArray array)
        {
            if (array == null)
            {
                return;
            }
            foreach (ErlType item in array.Value)
            {
                ErlArray buff = item as ErlArray;
                if (buff == null || buff.Value.Length < 3)
                {
                    continue;
                }
                int start = StringUtils.Str2Int(buff.Value[1].GetValueString());
                AddBuffQueue(StringUtils.Str2Long(buff.Value[0].GetValueString()), start, StringUtils.Str2Int(buff.Value[2].GetValueString()) - start);
            }
        }

        /// <summary>
        /// Starts (or restarts) a buff running needTime seconds from startTime.
        /// </summary>
        public void AddBuffQueue(long buffId, int startTime, int needTime)
        {
            if (MSGQuequeManager.Inst.IsInMSGQueue(buffId, MSGQueueType.Buff))
            {
                MSGQuequeManager.Inst.RemoveFromMSGQueue(buffId, MSGQueueType.Buff);
            }
            MSGQuequeManager.Inst.AddToMSGQueue(new MSGQueueItemData(MSGQueueType.Buff, buffId, startTime, needTime));
            BuffConfig config = ConfigManager.Instance.GetConfigFromDic<BuffConfig>(buffId);
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Buff, config != null && config.ifChangeFightValue);
        }

        public BuffType GetBuffType(long buffId)
        {
            BuffConfig config = ConfigManager.Instance.GetConfigFromDic<BuffConfig>(buffId);
            return config == null ? BuffType.None : (BuffType)config.buffType;
        }

        /// <summary>
        /// The attribute rows of the running buffs, each at level index 0.
        /// </summary>
        public List<KeyValuePair<long, int>> GetBuffAttrList()
        {
            List<KeyValuePair<long, int>> list = new List<KeyValuePair<long, int>>();
            foreach (MSGQueueItemData data in MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff))
            {
                BuffConfig config = ConfigManager.Instance.GetConfigFromDic<BuffConfig>(data.SID);
                if (config != null && config.attr != 0)
                {
                    list.Add(new KeyValuePair<long, int>(config.attr, 0));
                }
            }
            return list;
        }

        public override void Dispose()
        {
            _instance = null;
        }
    }
}
