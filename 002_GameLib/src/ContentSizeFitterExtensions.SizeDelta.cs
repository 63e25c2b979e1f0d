/*
 * Lets code react to a ContentSizeFitter resizing. ChangeCallBack finds or adds a helper component
 * on the same object, and the helper passes the RectTransform's sizeDelta to the stored action
 * whenever Unity reports a dimension change.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameLib
{
    public static class ContentSizeFitterExtensions
    {
        public static void ChangeCallBack(this ContentSizeFitter contentSizeFitter, System.Action<Vector2> change)
        {
            var _ContentSizeFitterEvent = contentSizeFitter.GetComponent<ContentSizeFitterEvent>() ?? contentSizeFitter.gameObject.AddComponent<ContentSizeFitterEvent>();
            // Assignment replaces any earlier action, so each object holds one listener.
            _ContentSizeFitterEvent.change = change;
        }

        [ExecuteInEditMode]
        public class ContentSizeFitterEvent : UIBehaviour
        {
            public System.Action<Vector2> change;

            protected override void OnRectTransformDimensionsChange()
            {
                base.OnRectTransformDimensionsChange();
                if (change != null)
                {
                    var rect = transform as RectTransform;
                    change(rect.sizeDelta);
                }
            }
        }
    }
}
