// Stand-in for HonorFore's AorText (HonorFore.App): a Text whose authored text is a language
// key that the game's OnAwake hook turns into the text shown.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorText : Text
    {
        /// <summary>Called as each AorText wakes, with its authored text (the key) and itself.</summary>
        public static Action<string, AorText> OnAwake;

        /// <summary>Called with the text's mesh as it is built (the stand-in builds no mesh).</summary>
        public static Action<VertexHelper, GameObject> OnPopulateMeshAction;

        /// <summary>Extra space between letters.</summary>
        public float Spacing;

        protected override void Awake()
        {
            base.Awake();
            if (OnAwake != null)
            {
                OnAwake(text ?? string.Empty, this);
            }
        }
    }
}
