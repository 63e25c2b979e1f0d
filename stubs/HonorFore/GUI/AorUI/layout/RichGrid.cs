// Stand-in for HonorFore's RichGrid (HonorFore.GUI.AorUI.layout): lays its active children out in a
// column, top down, and tells their height.
using System.Collections.Generic;
using HonorCore.Misc;
using UnityEngine;

namespace HonorFore.GUI.AorUI.layout
{
    public partial class RichGrid : MonoBehaviour
    {
        public enum Sorting
        {
            /// <summary>In the order of the children.</summary>
            None,
            /// <summary>By the children's names.</summary>
            Alphabetic
        }

        public Sorting sorting;

        /// <summary>Lay the children out at the end of this frame.</summary>
        public bool repositionNow;

        /// <summary>Lay them out even when nothing changed.</summary>
        public bool ForceRefresh;

        /// <summary>Called after each layout.</summary>
        public CallBack onReposition;

        private void LateUpdate()
        {
            if (repositionNow || ForceRefresh)
            {
                repositionNow = false;
                Reposition();
            }
        }

        private List<RectTransform> Children()
        {
            List<RectTransform> children = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                RectTransform rect = child as RectTransform;
                if (rect != null && child.gameObject.activeSelf)
                {
                    children.Add(rect);
                }
            }
            if (sorting == Sorting.Alphabetic)
            {
                children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
            }
            return children;
        }

        /// <summary>Puts each active child below the one before it.</summary>
        public void Reposition()
        {
            float y = 0f;
            foreach (RectTransform child in Children())
            {
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, -y);
                y += child.rect.height;
            }
            if (onReposition != null)
            {
                onReposition();
            }
        }

        /// <summary>The height of the active children together.</summary>
        public float GetSumHeight()
        {
            float height = 0f;
            foreach (RectTransform child in Children())
            {
                height += child.rect.height;
            }
            return height;
        }
    }
}
