using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// World horn messages: the ones pushed by the server wait in a queue and the main view shows
    /// them one after another. Sending one uses up a horn item.
    /// </summary>
    public class HornModel : ModelBase
    {
        private static HornModel instance;

        public static HornModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HornModel();
                }
                return instance;
            }
        }

        private HornConfig m_config;
        private List<HornInfo> m_hornList = new List<HornInfo>();

        /// <summary>
        /// Reads the horn settings (row 1 of HornConfig).
        /// </summary>
        public void Init()
        {
            m_config = ConfigManager.Instance.GetConfigFromDic<HornConfig>(1);
        }

        public int GetMaxWordNum()
        {
            return m_config == null ? 0 : m_config.wordLimit;
        }

        public void ShowHornWindow(long itemSid)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HornWindow, ELoadType.Async, itemSid);
        }

        /// <summary>
        /// Sends a horn message; on success the horn item is used up and back runs.
        /// </summary>
        public void SendHornInfo(string content, long itemSid, CallBack back)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            if (BagManager.Inst.GetItemDataCountBySid(itemSid) <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Horn_Tip_1"));
                return;
            }
            GameNetBase.getNet<UserInfoNet>().SendHornInfo(content, () =>
            {
                BagManager.Inst.RemoveItemData(itemSid, 1);
                if (back != null)
                {
                    back();
                }
            });
        }

        /// <summary>
        /// A pushed message: [server name, player name, content].
        /// </summary>
        public void AddHornInfo(ErlArray array)
        {
            HornInfo info = new HornInfo();
            info.m_strServer = array.Value[0].GetValueString();
            info.m_strPlayer = array.Value[1].GetValueString();
            info.m_Content = array.Value[2].GetValueString();
            m_hornList.Add(info);
            Main.Inst.GlobalEvent.DispatchEvent(eName.Horn_Update);
        }

        /// <summary>
        /// The oldest message not shown yet; null when none waits.
        /// </summary>
        public HornInfo GetNextHorn()
        {
            HornInfo info = m_hornList.Find(horn => !horn.m_bIsShow);
            if (info != null)
            {
                info.m_bIsShow = true;
            }
            return info;
        }

        public void FinishHorn(HornInfo info)
        {
            m_hornList.Remove(info);
        }

        public override void Dispose()
        {
            base.Dispose();
            m_hornList.Clear();
        }
    }
}
