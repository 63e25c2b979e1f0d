// Stand-in for HonorFore's TransformExtends (HonorFore.App): helpers over a transform and its children.
using System.Collections.Generic;
using UnityEngine;

namespace HonorFore.App
{
    public static partial class TransformExtends
    {
        /// <summary>The components of the type on the children, in the children's order (each child's first one).</summary>
        public static List<T> FindAllComponentsInChildrenInOrder<T>(Transform parent) where T : Component
        {
            List<T> found = new List<T>();
            if (parent == null)
            {
                return found;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                T component = parent.GetChild(i).GetComponent<T>();
                if (component != null)
                {
                    found.Add(component);
                }
            }
            return found;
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
