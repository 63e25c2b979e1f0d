// Stand-in for Unity's ScrollRect (UnityEngine.UI): scrolls its content inside its view; the
// normalised positions are worked out from the content's and the view's rectangles, and setting
// one moves the content. Drags arrive through OnBeginDrag/OnDrag/OnEndDrag.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        private bool m_Dragging;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public float decelerationRate
        {
            get { return m_DecelerationRate; }
            set { m_DecelerationRate = value; }
        }

        /// <summary>Stops the content's inertia (it never moves by itself here).</summary>
        public void StopMovement()
        {
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private RectTransform ViewRect
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>The content's rectangle in the view's space (min, max).</summary>
        private void ContentBounds(out Vector2 min, out Vector2 max)
        {
            RectTransform view = ViewRect;
            Rect r = m_Content.rect;
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector2 corner in new[] { r.min, r.max, new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMin) })
            {
                Vector3 p = view.InverseTransformPoint(m_Content.TransformPoint(corner));
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            Vector2 contentMin;
            Vector2 contentMax;
            ContentBounds(out contentMin, out contentMax);
            Rect view = ViewRect.rect;
            float contentSize = contentMax[axis] - contentMin[axis];
            float viewSize = view.size[axis];
            if (contentSize <= viewSize)
            {
                return view.min[axis] > contentMin[axis] ? 1f : 0f;
            }
            return (view.min[axis] - contentMin[axis]) / (contentSize - viewSize);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            Vector2 contentMin;
            Vector2 contentMax;
            ContentBounds(out contentMin, out contentMax);
            Rect view = ViewRect.rect;
            float hiddenLength = contentMax[axis] - contentMin[axis] - view.size[axis];
            float contentMinPosition = view.min[axis] - value * hiddenLength;
            float offset = contentMinPosition - contentMin[axis];
            if (Math.Abs(offset) > 0.01f)
            {
                Vector2 position = m_Content.anchoredPosition;
                position[axis] += offset;
                m_Content.anchoredPosition = position;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Here any pointer button starts a drag; Unity's ScrollRect ignores drags made with
            // any button but the left.
            if (IsActive())
            {
                m_Dragging = true;
            }
        }

        /// <summary>Moves the content along the allowed axes by the drag's movement.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || m_Content == null)
            {
                return;
            }
            Vector2 delta = eventData.delta;
            if (!m_Horizontal)
            {
                delta.x = 0f;
            }
            if (!m_Vertical)
            {
                delta.y = 0f;
            }
            if (delta != Vector2.zero)
            {
                // The raw screen delta is added and movementType is ignored; Unity maps the
                // pointer into the view's local space and, for Elastic, damps movement past the
                // content's bounds.
                m_Content.anchoredPosition += delta;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }
    }
}
