// Stand-in for HonorFore's TransformExtends (HonorFore.App): helpers over a transform and its children.
using System.Collections.Generic;
using UnityEngine;

namespace HonorFore.App
{
    public static partial class TransformExtends
    {
        /// <summary>The components of the type under the object (not on it), depth first in the children's order.</summary>
        public static List<T> FindAllComponentsInChildrenInOrder<T>(this Transform parent) where T : Component
        {
            List<T> found = new List<T>();
            if (parent != null)
            {
                Collect(parent, found);
            }
            return found;
        }

        public static List<T> FindAllComponentsInChildrenInOrder<T>(this GameObject parent) where T : Component
        {
            return parent == null ? new List<T>() : parent.transform.FindAllComponentsInChildrenInOrder<T>();
        }

        private static void Collect<T>(Transform parent, List<T> found) where T : Component
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                T component = child.GetComponent<T>();
                if (component != null)
                {
                    found.Add(component);
                }
                Collect(child, found);
            }
        }

        /// <summary>
        /// Puts the object on the layer, and its children down to depth levels (0: the object only;
        /// a negative depth: all of them).
        /// </summary>
        public static void SetLayer(this Transform target, int layer, int depth = 0)
        {
            target.gameObject.layer = layer;
            if (depth == 0)
            {
                return;
            }
            for (int i = 0; i < target.childCount; i++)
            {
                target.GetChild(i).SetLayer(layer, depth - 1);
            }
        }
    }
}
