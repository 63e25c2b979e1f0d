// Stand-in for HonorFore's AorRawImage (HonorFore.App): a RawImage that loads its texture by
// path and can be shown grey.
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorRawImage : RawImage
    {
        public bool IsGray { get; private set; }

        /// <summary>The colour's alpha.</summary>
        public float Alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>Shows the texture at the path, then calls back.</summary>
        public void LoadImage(string path, CallBack<AorRawImage> callBack = null)
        {
            texture = string.IsNullOrEmpty(path) ? null : Resources.Load<Texture>(path);
            if (callBack != null)
            {
                callBack(this);
            }
        }

        public void SetGray(bool isGray = true)
        {
            IsGray = isGray;
        }
    }
}
