// Stand-in for HonorFore's AorTextIncSprites (HonorFore.App): a Text that may hold sprites and
// links; a click on a link raises onHrefClick with the link.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorTextIncSprites : Text
    {
        /// <summary>Called as each one wakes, with its authored text (the key) and itself.</summary>
        public static Action<string, AorTextIncSprites> OnAwake;

        /// <summary>Called with the text's mesh as it is built (the stand-in builds no mesh).</summary>
        public static Action<VertexHelper, GameObject> OnPopulateMeshAction;

        public UnityEvent<string> onHrefClick = new UnityEvent<string>();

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
