// Stand-in for HonorFore's AorUIEventController (HonorFore.GUI.AorUI.Core): takes the pointer input on
// its UI object (pointers down, drag ends) for the triggers beside it.
using System.Collections.Generic;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.EventSystems;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIEventController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IEndDragHandler
    {
        private readonly List<int> _points = new List<int>();

        /// <summary>Called when a drag on the object ends.</summary>
        public CallBack mEndDragCall;

        /// <summary>The pointers held down on the object.</summary>
        public int PointCount
        {
            get { return _points.Count; }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!_points.Contains(eventData.pointerId))
            {
                _points.Add(eventData.pointerId);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _points.Remove(eventData.pointerId);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (enabled && mEndDragCall != null)
            {
                mEndDragCall();
            }
        }

        /// <summary>Forgets the pointers held down (so none turns into a tap later).</summary>
        public void ClearPoints()
        {
            _points.Clear();
        }
    }
}
