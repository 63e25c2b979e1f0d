/*
 * Holds chat limits: world and private record counts, private chat partners, block list size,
 * cooldowns for each channel, voice length and quality, and the cost of world chat.
 */
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 聊天相关的配置表，消息数量，存储，cd，语音配置
    /// </summary>
    public class ChatConfig:Config
    {
        public readonly int worldRecordNum;
        public readonly int audioMaxLength;
        public readonly int privateChatPlayerNum;
        public readonly int privateChatRecordNum;
        public readonly int blackNum;
        public readonly int worldCD;
        public readonly int unionCD;
        public readonly int privateCD;
        public readonly int legionCD;
        public readonly int audioQuality;
        public readonly int worldChatCost;
    }
}
