/*
 * Lets a ScrollRect sit inside another that scrolls on the other axis. Every begin, drag and end
 * event is forwarded to anotherScrollRect, so both receive the gesture. With SingleDrag set, the
 * drag's direction at its start decides which rect stays enabled, and both are enabled again when
 * the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace GameLib
{
    /// <summary>
    /// 嵌套滚动控件，使得滚动容器能兼容嵌套滚动
    /// 注意：这只适用于 一个水平一个垂直的滚动容器的情况！
    /// </summary>
    public class NestedScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public ScrollRect anotherScrollRect;

        bool thisIsUpAndDown;
        ScrollRect thisScrollRect;
        public bool SingleDrag = false;



        void Awake()
        {
            thisScrollRect = GetComponent<ScrollRect>();
            // The direction is read from the ScrollRect on the same GameObject once in Awake;
            // later changes to its vertical flag are not seen.
            thisIsUpAndDown = thisScrollRect.vertical;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Forwarding happens before the SingleDrag check, so the other rect gets the event in
            // both modes.
            anotherScrollRect.OnBeginDrag(eventData);
            if (!SingleDrag)
            {
                return;
            }
            //判断方向 上下 or 左右
            float angle = Vector2.Angle(eventData.delta, Vector2.up);

            //horizontal drag
            if (angle > 45 && angle < 135)
            {
                anotherScrollRect.enabled = thisIsUpAndDown ? true : false;
                thisScrollRect.enabled = !thisIsUpAndDown ? true : false;
            }
            //verical drag
            else
            {
                anotherScrollRect.enabled = !thisIsUpAndDown ? true : false;
                thisScrollRect.enabled = thisIsUpAndDown ? true : false;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            anotherScrollRect.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            anotherScrollRect.OnEndDrag(eventData);
            // Both rects are enabled again so the next drag starts unrestricted.
            anotherScrollRect.enabled = true;
            thisScrollRect.enabled = true;
        }
    }

}
