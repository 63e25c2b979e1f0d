/*
 * Wraps one town event received as raw integers and a name, casting the event code to
 * TownEventType and preformatting the timestamp at construction. GetDesc turns the record into a
 * localised line by choosing a Lang key per event type. The town name comes from a
 * MapAreaTownConfig looked up by TownSID on first use and cached.
 */
using HonorCore.Config;
namespace GameLib
{
    public class TownEventMSG
    {
        //time
        public int Time;
        //event
        public TownEventType EventType;
        //society name
        public string SociatyName;
        //town sid
        public int TownSID;
        //townlv
        public int TownLV;

        //date 
        private string mTimeDesc;
        /// <summary>
        /// Filled on the first TownName read and reused afterwards.
        /// </summary>
        private MapAreaTownConfig mTownConfig;

        public TownEventMSG(int _TimeStamp, int _EventType, string _SociatyName, int _TownSID, int _TownLV)
        {
            Time = _TimeStamp;
            // The cast does no range check; a code outside TownEventType matches no case in
            // GetShowInfo and yields an empty description.
            EventType = (TownEventType)_EventType;
            SociatyName = _SociatyName;
            TownSID = _TownSID;
            TownLV = _TownLV;
            // Formatted once, in the form yyyy-MM-dd, then an ideographic space (U+3000), then
            // HH:mm:ss, and passed as the last format argument of every description.
            mTimeDesc = HonorCore.Time.TimeKit.GetDateTime(Time).ToString("yyyy-MM-dd\u3000HH:mm:ss");
        }

        public string TownName
        {
            get
            {
                if (mTownConfig == null)
                {
                    mTownConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(TownSID);
                }
                return mTownConfig.name;
            }
        }

        /// <summary>
        /// Reading the text goes through TownName, so the first call may trigger the town config
        /// lookup.
        /// </summary>
        public string GetDesc()
        {
            return GetShowInfo();
        }

        /// <summary>
        /// 获取显示字符串
        /// </summary>
        /// <returns></returns>
        private string GetShowInfo()
        {
            string text_yeChuan = "MapMiniWindow_Belong_Desc_1";
            string text_xuanweiCGL = "MapMiniWindow_Belong_Desc_2";
            string text_xuanweiCffL = "MapMiniWindow_Belong_Desc_3";
            string desc = "";
            // BelongChange and LVChange pass occupier name, town name, level and time to their
            // keys; AbandonChange leaves out the occupier name, so its text takes three arguments.
            // Any other event type returns the empty string.
            switch (EventType)
            {
                case TownEventType.BelongChange:
                    desc = Lang.get(text_yeChuan, SociatyName, TownName, TownLV, mTimeDesc);
                    break;
                case TownEventType.LVChange:
                    desc = Lang.get(text_xuanweiCGL, SociatyName, TownName, TownLV, mTimeDesc);
                    break;
                case TownEventType.AbandonChange:
                    desc = Lang.get(text_xuanweiCffL, TownName, TownLV, mTimeDesc);
                    break;
            }
            return desc;
        }
    }
}
