/*
 * Tracks per-id cooldowns: SetCd starts or restarts a countdown, Update lowers every remaining
 * time by one frame step and stops it at zero, and GetCd and GetTotalCD read it back. Entries are
 * never dropped when they reach zero; only ClearCd removes them.
 */
using System;
using HonorCore;
using HonorCore.Set;

namespace BattleSystem
{
    public partial class CdManager
    {
        partial class CdInfo
        {
            /// <summary>
            /// Both the remaining and the total time start at the given duration.
            /// </summary>
            public CdInfo(double duration)
            {
                Set(duration);
            }

            public double cd; //剩余冷却时间
            public double total; //总冷却时间

            public void Set(double duration)
            {
                cd = duration;
                total = duration;
            }
        }

        readonly DictionaryExpand<long,CdInfo> _behaviorCdMap=new DictionaryExpand<long,CdInfo>();

        /// <summary>
        /// An existing entry is reset in place, so calling this twice for one id never adds a
        /// duplicate key.
        /// </summary>
        public void SetCd(long id,double cd)
        {
            CdInfo info;
            if(_behaviorCdMap.TryGetValue(id,out info))
            {
                //如果能获取到则说明这个id已经有cd了
                info.cd = cd;
                info.total = cd;
            }
            else
            {
                _behaviorCdMap.Add(id,new CdInfo(cd));
            }
        }

        /// <summary>
        /// An unknown id returns the caller's fallback, which is 0 unless another value is passed.
        /// </summary>
        public double GetCd(long id,double normal=0)
        {
            CdInfo info = null;
            if(_behaviorCdMap.TryGetValue(id, out info))
            {
                return info.cd;
            }

            return normal;
        }

        //获取技能总的冷却时间
        public double GetTotalCD(long id)
        {
            CdInfo info = null;
            if (_behaviorCdMap.TryGetValue(id, out info))
            {
                return info.total;
            }

            // An unknown id yields 1 rather than 0.
            return 1;
        }

        public void Update()
        {
            _behaviorCdMap.Foreach((long key, CdInfo info) =>
            {
                info.cd -= BattleDefine.FRAME_DELTA;
                // Clamping keeps finished cooldowns at exactly 0. For example, a remaining time
                // smaller than one frame step becomes 0 instead of going negative.
                info.cd = Math.Max(0, info.cd);
                return true;
            });
        }

        public void ClearCd()
        {
            _behaviorCdMap.Clear();
        }
    }
}
