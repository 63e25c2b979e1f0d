/*
 * Holds what one quick-queue button needs: its queue type, the click handler attached to the
 * button, and two sprite names.
 */
using UnityEngine;
using UnityEngine.Events;
using EventSystems = UnityEngine.EventSystems;

namespace GameLib
{
    public class QuickQueuGroup
    {
        public QuickQueueType QueueType;
        /// <summary>
        /// 点击回调
        /// </summary>
        public UnityAction<GameObject, EventSystems.PointerEventData> ClickCallBack;
        /// <summary>
        /// 内图标
        /// </summary>
        public string InnerIconName;
        /// <summary>
        /// 队列名称(外图标)
        /// </summary>
        public string QueueName;

        /// <summary>
        /// Stores the four values as given, with no checks, so null callbacks or names pass
        /// straight through.
        /// </summary>
        public QuickQueuGroup(QuickQueueType _Type, UnityAction<GameObject, EventSystems.PointerEventData> _ClickCallBack, string _InnerIconName, string _QueueName)
        {
            this.QueueType = _Type;
            this.ClickCallBack = _ClickCallBack;
            this.InnerIconName = _InnerIconName;
            this.QueueName = _QueueName;
        }


    }

}
