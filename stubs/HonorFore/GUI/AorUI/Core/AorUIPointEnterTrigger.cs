// Stand-in for HonorFore's AorUIPointEnterTrigger (HonorFore.GUI.AorUI.Core): passes taps on its UI
// object (their screen position) to listeners.
using System.Collections.Generic;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.EventSystems;

namespace HonorFore.GUI.AorUI.Core
{
    public partial class AorUIPointEnterTrigger : MonoBehaviour, IPointerClickHandler
    {
        private readonly List<CallBack<Vector2>> _listeners = new List<CallBack<Vector2>>();

        public void Add(CallBack<Vector2> listener)
        {
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!enabled)
            {
                return;
            }
            foreach (CallBack<Vector2> listener in _listeners.ToArray())
            {
                listener(eventData.position);
            }
        }
    }
}
