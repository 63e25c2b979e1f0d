// Stand-in for Unity's LayerMask (UnityEngine): a set of layers by bit. Layer names are those of a
// new Unity project's built-in layers; any other name gets the next free layer from 8 up, the
// same number each time it is asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }

        /// <summary>The layer number of a name (-1 when all 32 layers are taken).</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!s_Layers.TryGetValue(layerName, out layer))
            {
                layer = 8 + s_Layers.Count - 5;
                if (layer > 31)
                {
                    return -1;
                }
                s_Layers[layerName] = layer;
            }
            return layer;
        }
    }
}
