/*
 * Config row for a skin: display data, unlock requirements and a raw value string. IsDefaultSkin
 * reads the first unclock entry, and ChatSkinValueData parses value into a ChatSkinValueData once
 * and caches it.
 */
using HonorCore.Config;

namespace GameLib
{
    public class ResSkinConfig : Config
    {
        public readonly string name;
        public readonly int type;
        public readonly string[] path;
        public readonly string value;
        public readonly string tip;
        public readonly bool dedefaultShow;
        public readonly string icon;
        public readonly long[] unclock;
        public readonly string unclockTip;
        public readonly long attrId;
        /// <summary>
        /// A skin counts as default when unclock[0] is 0, so unclock must hold at least one
        /// element.
        /// </summary>
        public bool IsDefaultSkin { get { return unclock[0] == 0; } }

        private ChatSkinValueData chatSkinValueData;

        public ChatSkinValueData ChatSkinValueData
        {
            get
            {
                // Skins of type 2 never get chat skin data; for any other type the object is made
                // on first read and the same instance is returned afterwards.
                if (type == 2) return null;
                if (chatSkinValueData == null)
                    chatSkinValueData = new ChatSkinValueData(value);
                return chatSkinValueData;
            }
        }
    }
}
