// Stand-in for HonorFore's AorScrollRect (HonorFore.App): a ScrollRect that raises events for
// its drags.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorScrollRect : ScrollRect
    {
        public UnityEvent<PointerEventData> onDragUnityEvent = new UnityEvent<PointerEventData>();

        public UnityEvent<PointerEventData> onEndDragUnityEvent = new UnityEvent<PointerEventData>();

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            onDragUnityEvent.Invoke(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            onEndDragUnityEvent.Invoke(eventData);
        }
    }
}
