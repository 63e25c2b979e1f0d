using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// Queues of the scrolling messages: system announcements (shown by MarqueeView) and player
    /// messages (shown on the main view). A message stays queued until its view finishes it.
    /// </summary>
    public class MarqueeModel : ModelBase
    {
        private static MarqueeModel m_Instance;

        public static MarqueeModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MarqueeModel();
                }
                return m_Instance;
            }
        }

        private Dictionary<MarqueeType, List<MarqueeInfo>> m_Queues = new Dictionary<MarqueeType, List<MarqueeInfo>>();

        private List<MarqueeInfo> GetQueue(MarqueeType type)
        {
            List<MarqueeInfo> queue;
            if (!m_Queues.TryGetValue(type, out queue))
            {
                queue = new List<MarqueeInfo>();
                m_Queues.Add(type, queue);
            }
            return queue;
        }

        /// <summary>
        /// Reads a "broadcast" push: [type, content], the type a MarqueeType value and the content
        /// plain text or [language key, arg, ...]. A system message opens MarqueeView.
        /// </summary>
        public void AddMarquee(ErlArray msg)
        {
            MarqueeType type = (MarqueeType)StringUtils.Str2Int(msg.Value[0].GetValueString());
            MarqueeInfo info = new MarqueeInfo();
            ErlArray content = msg.Value[1] as ErlArray;
            if (content != null && content.Value.Length > 0)
            {
                object[] args = new object[content.Value.Length - 1];
                for (int i = 1; i < content.Value.Length; i++)
                {
                    args[i - 1] = content.Value[i].GetValueString();
                }
                info.m_Content = Lang.GetLangAndLangPackage(content.Value[0].GetValueString(), args);
            }
            else
            {
                info.m_Content = msg.Value[1].GetValueString();
            }
            GetQueue(type).Add(info);
            if (type == MarqueeType.System && !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.MarqueeView))
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MarqueeView);
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.Marquee_Update);
        }

        /// <summary>
        /// The oldest queued message of the type, marked as showing, or null.
        /// </summary>
        public MarqueeInfo GetMarquee(MarqueeType type)
        {
            List<MarqueeInfo> queue = GetQueue(type);
            if (queue.Count == 0)
            {
                return null;
            }
            queue[0].m_bIsShow = true;
            return queue[0];
        }

        public void FinishMarquee(MarqueeInfo info, MarqueeType type)
        {
            if (info == null)
            {
                return;
            }
            info.m_bIsShow = false;
            GetQueue(type).Remove(info);
        }

        public void HideMarqueeView()
        {
            MarqueeView.Release();
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Queues.Clear();
            m_Instance = null;
        }
    }
}
