/*
 * Lets a caller be told whenever the RectTransform under a ContentSizeFitter changes size. The
 * extension method finds or adds a helper component on the same GameObject and stores the callback
 * on it, and the component's Unity resize hook then invokes that callback.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public static class ContentSizeFitterExtensions
{
    [ExecuteInEditMode]
    public class ContentSizeFitterEvent : UIBehaviour
    {
        /// <summary>
        /// Holds a single delegate, so each CallBack call replaces the previous listener rather
        /// than adding another.
        /// </summary>
        public System.Action<Transform> change;

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
      
            if (change != null)
            {
                RectTransform rectTransform = transform as RectTransform;
                // The "as" cast yields null when the object has a plain Transform, and the
                // callback then receives null.
                change(rectTransform);
            }
        }

    }

    /// <summary>
    /// 监听尺寸变化
    /// </summary>
    public static void CallBack(this ContentSizeFitter contentSizeFitter, System.Action<Transform> change)
    {
        ContentSizeFitterEvent contentSizeFitterEvent = contentSizeFitter.GetComponent<ContentSizeFitterEvent>() ?? contentSizeFitter.gameObject.AddComponent<ContentSizeFitterEvent>();
        
        contentSizeFitterEvent.change = change;
    }



}
