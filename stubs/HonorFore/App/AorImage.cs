// Stand-in for HonorFore's AorImage (HonorFore.App): an Image that loads its sprite from an
// atlas by name and can be shown grey.
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorImage : Image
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

        /// <summary>
        /// Shows the sprite of that name from the atlas (with the material when a path is given),
        /// then calls back; a null atlas clears the sprite.
        /// </summary>
        public void LoadImage(string atlasPath, string spriteName = null, CallBack<AorImage> callBack = null, string materialPath = null)
        {
            if (string.IsNullOrEmpty(atlasPath))
            {
                sprite = null;
            }
            else
            {
                string path = string.IsNullOrEmpty(spriteName) ? atlasPath : atlasPath + "/" + spriteName;
                sprite = Resources.Load<Sprite>(path);
                if (!string.IsNullOrEmpty(materialPath))
                {
                    material = Resources.Load<Material>(materialPath);
                }
            }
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
